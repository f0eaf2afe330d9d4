using Nop.Core;

namespace MelveVo.Plugin.Marketplace.Walmart.Domain;

/// <summary>
/// Represents a Walmart order (purchase order) seen by the import
/// </summary>
public class WalmartOrder : BaseEntity
{
    #region Properties

    /// <summary>
    /// Gets or sets the account identifier
    /// </summary>
    public int AccountId { get; set; }

    /// <summary>
    /// Gets or sets the store identifier
    /// </summary>
    public int StoreId { get; set; }

    /// <summary>
    /// Gets or sets the store order identifier (0 when not imported)
    /// </summary>
    public int OrderId { get; set; }

    /// <summary>
    /// Gets or sets the Walmart purchase order identifier
    /// </summary>
    public string PurchaseOrderId { get; set; }

    /// <summary>
    /// Gets or sets the Walmart customer order identifier
    /// </summary>
    public string CustomerOrderId { get; set; }

    /// <summary>
    /// Gets or sets the Walmart order status
    /// </summary>
    public string WalmartStatus { get; set; }

    /// <summary>
    /// Gets or sets the Walmart shipping method code
    /// </summary>
    public string MethodCode { get; set; }

    /// <summary>
    /// Gets or sets the date and time (UTC) the order was placed
    /// </summary>
    public DateTime? OrderDateUtc { get; set; }

    /// <summary>
    /// Gets or sets the estimated ship date (UTC)
    /// </summary>
    public DateTime? EstimatedShipDateUtc { get; set; }

    /// <summary>
    /// Gets or sets the estimated delivery date (UTC)
    /// </summary>
    public DateTime? EstimatedDeliveryDateUtc { get; set; }

    /// <summary>
    /// Gets or sets the date and time (UTC) the order was acknowledged on Walmart
    /// </summary>
    public DateTime? AcknowledgedOnUtc { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the buyer asked to cancel an open line
    /// </summary>
    public bool CancellationRequested { get; set; }

    /// <summary>
    /// Gets or sets the import status identifier
    /// </summary>
    public int ImportStatusId { get; set; }

    /// <summary>
    /// Gets or sets the tracking status identifier
    /// </summary>
    public int TrackingStatusId { get; set; }

    /// <summary>
    /// Gets or sets the number of failed tracking upload attempts
    /// </summary>
    public int TrackingAttempts { get; set; }

    /// <summary>
    /// Gets or sets the date and time (UTC) of the next tracking upload attempt
    /// </summary>
    public DateTime? NextTrackingAttemptOnUtc { get; set; }

    /// <summary>
    /// Gets or sets the last error
    /// </summary>
    public string LastError { get; set; }

    /// <summary>
    /// Gets or sets the date and time (UTC) the buyer's personal data was removed
    /// </summary>
    public DateTime? PiiDeletedOnUtc { get; set; }

    /// <summary>
    /// Gets or sets the date and time (UTC) of creation
    /// </summary>
    public DateTime CreatedOnUtc { get; set; }

    /// <summary>
    /// Gets or sets the date and time (UTC) of the last update
    /// </summary>
    public DateTime UpdatedOnUtc { get; set; }

    /// <summary>
    /// Gets or sets the import status
    /// </summary>
    public WalmartOrderImportStatus ImportStatus
    {
        get => (WalmartOrderImportStatus)ImportStatusId;
        set => ImportStatusId = (int)value;
    }

    /// <summary>
    /// Gets or sets the tracking status
    /// </summary>
    public WalmartTrackingStatus TrackingStatus
    {
        get => (WalmartTrackingStatus)TrackingStatusId;
        set => TrackingStatusId = (int)value;
    }

    #endregion
}
