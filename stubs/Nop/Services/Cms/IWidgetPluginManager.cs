// Stand-in for nopCommerce: Nop.Services.Cms.IWidgetPluginManager.

namespace Nop.Services.Cms;

/// <summary>
/// Represents a widget plugin manager
/// </summary>
public partial interface IWidgetPluginManager
{
    /// <summary>
    /// Load active widgets
    /// </summary>
    /// <param name="widgetZone">Widget zone</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the widgets of the zone</returns>
    Task<IList<IWidgetPlugin>> LoadActivePluginsAsync(string widgetZone);
}
