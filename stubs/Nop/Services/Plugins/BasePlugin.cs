// Stand-in for nopCommerce: Nop.Services.Plugins.BasePlugin.

namespace Nop.Services.Plugins;

/// <summary>
/// Base plugin
/// </summary>
public abstract partial class BasePlugin
{
    /// <summary>
    /// Install plugin (a plugin overrides it with its own installation)
    /// </summary>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual Task InstallAsync()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Uninstall plugin (a plugin overrides it with its own removal)
    /// </summary>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual Task UninstallAsync()
    {
        return Task.CompletedTask;
    }
}
