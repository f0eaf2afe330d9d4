using Nop.Core;

namespace MelveVo.Plugin.Marketplace.Walmart.Domain;

/// <summary>
/// Represents a product (or attribute combination) listed, or to be listed, on Walmart for an account
/// </summary>
public class WalmartListing : BaseEntity
{
    #region Properties

    /// <summary>
    /// Gets or sets the account identifier
    /// </summary>
    public int AccountId { get; set; }

    /// <summary>
    /// Gets or sets the product identifier
    /// </summary>
    public int ProductId { get; set; }

    /// <summary>
    /// Gets or sets the attribute combination identifier (0 for the product itself)
    /// </summary>
    public int CombinationId { get; set; }

    /// <summary>
    /// Gets or sets the Walmart seller SKU
    /// </summary>
    public string Sku { get; set; }

    /// <summary>
    /// Gets or sets the GTIN (14 digits)
    /// </summary>
    public string Gtin { get; set; }

    /// <summary>
    /// Gets or sets the Walmart part identifier (WPID)
    /// </summary>
    public string Wpid { get; set; }

    /// <summary>
    /// Gets or sets the Walmart item identifier
    /// </summary>
    public string ItemId { get; set; }

    /// <summary>
    /// Gets or sets the identifier of the item feed the listing waits for
    /// </summary>
    public string FeedId { get; set; }

    /// <summary>
    /// Gets or sets the listing status identifier
    /// </summary>
    public int StatusId { get; set; }

    /// <summary>
    /// Gets or sets the Walmart published status
    /// </summary>
    public string PublishedStatus { get; set; }

    /// <summary>
    /// Gets or sets the Walmart lifecycle status
    /// </summary>
    public string LifecycleStatus { get; set; }

    /// <summary>
    /// Gets or sets the price (USD) last sent to Walmart
    /// </summary>
    public decimal? LastPrice { get; set; }

    /// <summary>
    /// Gets or sets the quantity last sent to Walmart
    /// </summary>
    public int? LastQuantity { get; set; }

    /// <summary>
    /// Gets or sets the last error
    /// </summary>
    public string LastError { get; set; }

    /// <summary>
    /// Gets or sets the last reasons reported by Walmart (JSON)
    /// </summary>
    public string LastReasons { get; set; }

    /// <summary>
    /// Gets or sets the number of failed upload attempts
    /// </summary>
    public int Attempts { get; set; }

    /// <summary>
    /// Gets or sets the date and time (UTC) of the next upload attempt
    /// </summary>
    public DateTime? NextAttemptOnUtc { get; set; }

    /// <summary>
    /// Gets or sets the date and time (UTC) the listing was last submitted in a feed
    /// </summary>
    public DateTime? SubmittedOnUtc { get; set; }

    /// <summary>
    /// Gets or sets the date and time (UTC) the Walmart status was last checked
    /// </summary>
    public DateTime? LastStatusCheckUtc { get; set; }

    /// <summary>
    /// Gets or sets the date and time (UTC) of creation
    /// </summary>
    public DateTime CreatedOnUtc { get; set; }

    /// <summary>
    /// Gets or sets the date and time (UTC) of the last update
    /// </summary>
    public DateTime UpdatedOnUtc { get; set; }

    /// <summary>
    /// Gets or sets the listing status
    /// </summary>
    public WalmartListingStatus Status
    {
        get => (WalmartListingStatus)StatusId;
        set => StatusId = (int)value;
    }

    #endregion
}
