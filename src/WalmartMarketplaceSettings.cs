using Nop.Core.Configuration;

namespace MelveVo.Plugin.Marketplace.Walmart;

/// <summary>
/// Represents the Walmart Marketplace plugin settings
/// </summary>
public class WalmartMarketplaceSettings : ISettings
{
    #region Properties

    /// <summary>
    /// Gets or sets a value indicating whether debug messages are written to the debug log
    /// </summary>
    public bool showDebugInfo { get; set; }

    /// <summary>
    /// Gets or sets the number of days log records are kept (0 = forever)
    /// </summary>
    public int LogRetentionDays { get; set; }

    /// <summary>
    /// Gets or sets the number of attempts after which a listing upload or a tracking upload is abandoned
    /// </summary>
    public int MaxAttempts { get; set; }

    /// <summary>
    /// Gets or sets the number of listings uploaded per account and run
    /// </summary>
    public int ListingsPerRun { get; set; }

    /// <summary>
    /// Gets or sets the number of price and quantity updates per account and run
    /// </summary>
    public int PriceQuantityPerRun { get; set; }

    /// <summary>
    /// Gets or sets the number of days the buyer's personal data of imported orders is kept (0 = forever)
    /// </summary>
    public int PiiRetentionDays { get; set; }

    /// <summary>
    /// Gets or sets the base address every Walmart API call goes to; empty to use the Walmart hosts
    /// </summary>
    public string ApiBaseUrl { get; set; }

    #endregion
}
