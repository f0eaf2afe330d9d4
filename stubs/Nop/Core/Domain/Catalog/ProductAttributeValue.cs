// Stand-in for nopCommerce: Nop.Core.Domain.Catalog.ProductAttributeValue.

namespace Nop.Core.Domain.Catalog;

/// <summary>
/// Represents a product attribute value
/// </summary>
public partial class ProductAttributeValue : BaseEntity
{
    /// <summary>
    /// Gets or sets the product attribute mapping identifier
    /// </summary>
    public int ProductAttributeMappingId { get; set; }

    /// <summary>
    /// Gets or sets the product attribute name
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the price adjustment
    /// </summary>
    public decimal PriceAdjustment { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether "price adjustment" is specified as percentage
    /// </summary>
    public bool PriceAdjustmentUsePercentage { get; set; }
}
