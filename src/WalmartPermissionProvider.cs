namespace MelveVo.Plugin.Marketplace.Walmart;

/// <summary>
/// Represents the permissions of the plugin
/// </summary>
public static class WalmartPermissionProvider
{
    /// <summary>
    /// Gets the system name of the permission to see the Walmart Marketplace data in the admin area
    /// </summary>
    public const string Marketplace = "Plugins.WalmartSolution.Marketplace";

    /// <summary>
    /// Gets the system name of the permission to run the Walmart operations of the plugin
    /// </summary>
    public const string App = "Plugins.WalmartSolution.App";
}
