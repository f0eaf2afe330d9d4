// Stand-in for nopCommerce: Nop.Core.Domain.Tax.TaxDisplayType.

namespace Nop.Core.Domain.Tax;

/// <summary>
/// Represents the tax display type enumeration
/// </summary>
public enum TaxDisplayType
{
    /// <summary>
    /// Including tax
    /// </summary>
    IncludingTax = 0,

    /// <summary>
    /// Excluding tax
    /// </summary>
    ExcludingTax = 10
}
