// Stand-in for nopCommerce: Nop.Core.Domain.Catalog.ProductAttributeMapping.

namespace Nop.Core.Domain.Catalog;

/// <summary>
/// Represents a product attribute mapping
/// </summary>
public partial class ProductAttributeMapping : BaseEntity
{
    /// <summary>
    /// Gets or sets the product identifier
    /// </summary>
    public int ProductId { get; set; }

    /// <summary>
    /// Gets or sets the product attribute identifier
    /// </summary>
    public int ProductAttributeId { get; set; }
}
