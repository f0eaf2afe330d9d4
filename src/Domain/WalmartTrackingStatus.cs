namespace MelveVo.Plugin.Marketplace.Walmart.Domain;

/// <summary>
/// Represents the shipment tracking upload status of a Walmart order (no member is 0: 0 means no tracking state)
/// </summary>
public enum WalmartTrackingStatus
{
    /// <summary>
    /// No tracking has to be sent
    /// </summary>
    NotRequired = 1,

    /// <summary>
    /// Tracking is sent once the order ships
    /// </summary>
    WaitingForShipment = 2,

    /// <summary>
    /// Queued for the tracking upload
    /// </summary>
    Pending = 3,

    /// <summary>
    /// Tracking of every line was sent
    /// </summary>
    Sent = 4,

    /// <summary>
    /// Upload failed; retried when its retry time has come
    /// </summary>
    Failed = 5,

    /// <summary>
    /// Upload failed too many times
    /// </summary>
    Abandoned = 6,

    /// <summary>
    /// Tracking does not apply to the order
    /// </summary>
    NotApplicable = 7,

    /// <summary>
    /// The order is not ready for tracking yet
    /// </summary>
    NotReady = 8
}
