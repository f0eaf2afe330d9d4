// Stand-in for nopCommerce: Nop.Services.Cms.IWidgetPlugin.

namespace Nop.Services.Cms;

/// <summary>
/// Provides an interface for creating widgets
/// </summary>
public partial interface IWidgetPlugin
{
    /// <summary>
    /// Gets widget zones where this widget should be rendered
    /// </summary>
    /// <returns>A task that represents the asynchronous operation; the task result contains the widget zones</returns>
    Task<IList<string>> GetWidgetZonesAsync();

    /// <summary>
    /// Gets a type of a view component for displaying widget
    /// </summary>
    /// <param name="widgetZone">Name of the widget zone</param>
    /// <returns>View component type</returns>
    Type GetWidgetViewComponent(string widgetZone);
}
