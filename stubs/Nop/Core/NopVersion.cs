// Stand-in for nopCommerce: Nop.Core.NopVersion.

namespace Nop.Core;

/// <summary>
/// Represents nopCommerce version
/// </summary>
public static partial class NopVersion
{
    /// <summary>
    /// Gets the major store version
    /// </summary>
    public const string CURRENT_VERSION = "4.80";
}
