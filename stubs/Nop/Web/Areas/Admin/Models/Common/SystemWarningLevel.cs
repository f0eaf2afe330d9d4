// Stand-in for nopCommerce: Nop.Web.Areas.Admin.Models.Common.SystemWarningLevel.

namespace Nop.Web.Areas.Admin.Models.Common;

/// <summary>
/// Represents a system warning level enumeration
/// </summary>
public enum SystemWarningLevel
{
    /// <summary>
    /// Copyright removal key
    /// </summary>
    CopyrightRemovalKey
}
