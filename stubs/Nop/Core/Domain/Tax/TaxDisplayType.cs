// Stand-in for nopCommerce: Nop.Core.Domain.Tax.TaxDisplayType.

namespace Nop.Core.Domain.Tax;

/// <summary>
/// Represents the tax display type enumeration
/// </summary>
public enum TaxDisplayType
{
}
