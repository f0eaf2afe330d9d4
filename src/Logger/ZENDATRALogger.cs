using Nop.Services.Logging;

namespace MelveVo.Plugin.Marketplace.Walmart.Logger;

/// <summary>
/// Represents the debug log of the plugin, written while debug information is switched on
/// </summary>
public class ZENDATRALogger
{
    #region Fields

    protected readonly ILogger _logger;

    #endregion

    #region Ctor

    public ZENDATRALogger(ILogger logger)
    {
        _logger = logger;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Writes a debug message to the system log
    /// </summary>
    /// <param name="message">Message</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task LogMessageAsync(string message)
    {
        await _logger.InformationAsync($"{WalmartDefaults.SystemName}: {message}");
    }

    #endregion
}
