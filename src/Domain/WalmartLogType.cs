namespace MelveVo.Plugin.Marketplace.Walmart.Domain;

/// <summary>
/// Represents the kind of work a Walmart log record is about
/// </summary>
public enum WalmartLogType
{
    /// <summary>
    /// General
    /// </summary>
    General = 1,

    /// <summary>
    /// Connection test
    /// </summary>
    Connection = 2,

    /// <summary>
    /// Items and listings
    /// </summary>
    Item = 3,

    /// <summary>
    /// Item feeds
    /// </summary>
    ItemFeed = 4,

    /// <summary>
    /// Price and quantity synchronization
    /// </summary>
    PriceQuantity = 5,

    /// <summary>
    /// Order import
    /// </summary>
    OrderImport = 6,

    /// <summary>
    /// Order cancellation
    /// </summary>
    Cancellation = 7,

    /// <summary>
    /// Shipment tracking run
    /// </summary>
    Tracking = 8,

    /// <summary>
    /// Shipment tracking details
    /// </summary>
    Trace = 9
}
