// Stand-in for nopCommerce: Nop.Core.Domain.Catalog.ProductType.

namespace Nop.Core.Domain.Catalog;

/// <summary>
/// Represents a product type
/// </summary>
public enum ProductType
{
    /// <summary>
    /// Simple
    /// </summary>
    SimpleProduct = 5,

    /// <summary>
    /// Grouped (product with variants)
    /// </summary>
    GroupedProduct = 10
}
