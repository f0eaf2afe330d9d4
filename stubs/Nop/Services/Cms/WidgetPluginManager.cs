// Stand-in for nopCommerce: Nop.Services.Cms.WidgetPluginManager.

namespace Nop.Services.Cms;

/// <summary>
/// Represents a widget plugin manager: the widget plugins registered in the container are the active ones
/// </summary>
public partial class WidgetPluginManager : IWidgetPluginManager
{
    #region Fields

    protected readonly IEnumerable<IWidgetPlugin> _widgetPlugins;

    #endregion

    #region Ctor

    public WidgetPluginManager(IEnumerable<IWidgetPlugin> widgetPlugins)
    {
        _widgetPlugins = widgetPlugins;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Load active widgets
    /// </summary>
    /// <param name="widgetZone">Widget zone</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the widgets of the zone</returns>
    public virtual async Task<IList<IWidgetPlugin>> LoadActivePluginsAsync(string widgetZone)
    {
        var plugins = new List<IWidgetPlugin>();
        foreach (var plugin in _widgetPlugins)
        {
            //filter by widget zone
            if ((await plugin.GetWidgetZonesAsync()).Contains(widgetZone, StringComparer.InvariantCultureIgnoreCase))
                plugins.Add(plugin);
        }

        return plugins;
    }

    #endregion
}
