namespace MelveVo.Plugin.Marketplace.Walmart.Domain;

/// <summary>
/// Represents the status of a Walmart listing
/// </summary>
public enum WalmartListingStatus
{
    /// <summary>
    /// Queued for upload
    /// </summary>
    Pending = 1,

    /// <summary>
    /// Sent to Walmart in an item feed
    /// </summary>
    Submitted = 2,

    /// <summary>
    /// Published on Walmart
    /// </summary>
    Published = 3,

    /// <summary>
    /// Known to Walmart but not published
    /// </summary>
    NotPublished = 4,

    /// <summary>
    /// Upload failed; retried when its retry time has come
    /// </summary>
    Error = 5,

    /// <summary>
    /// Upload failed too many times
    /// </summary>
    Abandoned = 6,

    /// <summary>
    /// Not eligible for Walmart
    /// </summary>
    Skipped = 7,

    /// <summary>
    /// No longer on Walmart
    /// </summary>
    Removed = 8
}
