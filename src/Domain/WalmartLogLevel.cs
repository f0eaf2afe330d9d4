namespace MelveVo.Plugin.Marketplace.Walmart.Domain;

/// <summary>
/// Represents the level of a Walmart log record
/// </summary>
public enum WalmartLogLevel
{
    /// <summary>
    /// Debug
    /// </summary>
    Debug = 10,

    /// <summary>
    /// Information
    /// </summary>
    Information = 20,

    /// <summary>
    /// Success
    /// </summary>
    Success = 25,

    /// <summary>
    /// Warning
    /// </summary>
    Warning = 30,

    /// <summary>
    /// Error
    /// </summary>
    Error = 40
}
