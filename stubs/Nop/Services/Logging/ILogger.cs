// Stand-in for nopCommerce: Nop.Services.Logging.ILogger.

namespace Nop.Services.Logging;

/// <summary>
/// Logger interface
/// </summary>
public partial interface ILogger
{
    /// <summary>
    /// Information
    /// </summary>
    /// <param name="message">Message</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    Task InformationAsync(string message);

    /// <summary>
    /// Error
    /// </summary>
    /// <param name="message">Message</param>
    /// <param name="exception">Exception</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    Task ErrorAsync(string message, Exception exception = null);
}
