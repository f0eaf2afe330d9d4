// Stand-in for nopCommerce: Nop.Web.Areas.Admin.Models.Common.SystemWarningLevel.

namespace Nop.Web.Areas.Admin.Models.Common;

/// <summary>
/// Represents a system warning level enumeration
/// </summary>
public enum SystemWarningLevel
{
    /// <summary>
    /// Pass
    /// </summary>
    Pass,

    /// <summary>
    /// Recommendation
    /// </summary>
    Recommendation,

    /// <summary>
    /// Copyright removal key
    /// </summary>
    CopyrightRemovalKey,

    /// <summary>
    /// Warning
    /// </summary>
    Warning,

    /// <summary>
    /// Fail
    /// </summary>
    Fail
}
