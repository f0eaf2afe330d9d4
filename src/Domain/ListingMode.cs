namespace MelveVo.Plugin.Marketplace.Walmart.Domain;

/// <summary>
/// Represents the way products get queued for listing on Walmart
/// </summary>
public enum ListingMode
{
    /// <summary>
    /// Products are queued by hand
    /// </summary>
    Manual = 0,

    /// <summary>
    /// Every eligible product of the store is queued by the upload run
    /// </summary>
    Automatic = 1
}
