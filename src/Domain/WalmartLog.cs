using Nop.Core;

namespace MelveVo.Plugin.Marketplace.Walmart.Domain;

/// <summary>
/// Represents a Walmart log record
/// </summary>
public class WalmartLog : BaseEntity
{
    #region Properties

    /// <summary>
    /// Gets or sets the account identifier (0 when not about an account)
    /// </summary>
    public int AccountId { get; set; }

    /// <summary>
    /// Gets or sets the log type identifier
    /// </summary>
    public int LogTypeId { get; set; }

    /// <summary>
    /// Gets or sets the log level identifier
    /// </summary>
    public int LogLevelId { get; set; }

    /// <summary>
    /// Gets or sets the store order identifier
    /// </summary>
    public int OrderId { get; set; }

    /// <summary>
    /// Gets or sets the product identifier
    /// </summary>
    public int ProductId { get; set; }

    /// <summary>
    /// Gets or sets the reference: seller SKU, purchase order identifier or feed identifier
    /// </summary>
    public string Sku { get; set; }

    /// <summary>
    /// Gets or sets the message
    /// </summary>
    public string Message { get; set; }

    /// <summary>
    /// Gets or sets the details
    /// </summary>
    public string Details { get; set; }

    /// <summary>
    /// Gets or sets the date and time (UTC) of creation
    /// </summary>
    public DateTime CreatedOnUtc { get; set; }

    /// <summary>
    /// Gets or sets the log type
    /// </summary>
    public WalmartLogType LogType
    {
        get => (WalmartLogType)LogTypeId;
        set => LogTypeId = (int)value;
    }

    /// <summary>
    /// Gets or sets the log level
    /// </summary>
    public WalmartLogLevel LogLevel
    {
        get => (WalmartLogLevel)LogLevelId;
        set => LogLevelId = (int)value;
    }

    #endregion
}
