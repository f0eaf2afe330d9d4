// Stand-in for nopCommerce: Nop.Core.Domain.Catalog.ProductAttribute.

namespace Nop.Core.Domain.Catalog;

/// <summary>
/// Represents a product attribute
/// </summary>
public partial class ProductAttribute : BaseEntity
{
    /// <summary>
    /// Gets or sets the name
    /// </summary>
    public string Name { get; set; }
}
