// Stand-in for nopCommerce: Nop.Services.Logging.DefaultLogger (writes to the host's logging instead of a log table).

using Microsoft.Extensions.Logging;

namespace Nop.Services.Logging;

/// <summary>
/// Default logger: passes the entries to the logging of the host
/// </summary>
public partial class DefaultLogger : ILogger
{
    #region Fields

    protected readonly Microsoft.Extensions.Logging.ILogger<DefaultLogger> _hostLogger;

    #endregion

    #region Ctor

    public DefaultLogger(Microsoft.Extensions.Logging.ILogger<DefaultLogger> hostLogger)
    {
        _hostLogger = hostLogger;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Information
    /// </summary>
    /// <param name="message">Message</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual Task InformationAsync(string message)
    {
        _hostLogger.LogInformation("{Message}", message);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Error
    /// </summary>
    /// <param name="message">Message</param>
    /// <param name="exception">Exception</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual Task ErrorAsync(string message, Exception exception = null)
    {
        _hostLogger.LogError(exception, "{Message}", message);
        return Task.CompletedTask;
    }

    #endregion
}
