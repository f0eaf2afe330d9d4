namespace MelveVo.Plugin.Marketplace.Walmart;

/// <summary>
/// Represents the status of the plugin licence
/// </summary>
public enum LicenseStatus
{
    /// <summary>
    /// The licence is not active
    /// </summary>
    Expired = 0,

    /// <summary>
    /// The trial period is over
    /// </summary>
    TrialExpired = 1
}
