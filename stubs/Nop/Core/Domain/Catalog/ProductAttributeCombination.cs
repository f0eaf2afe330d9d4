// Stand-in for nopCommerce: Nop.Core.Domain.Catalog.ProductAttributeCombination.

namespace Nop.Core.Domain.Catalog;

/// <summary>
/// Represents a product attribute combination
/// </summary>
public partial class ProductAttributeCombination : BaseEntity
{
    /// <summary>
    /// Gets or sets the product identifier
    /// </summary>
    public int ProductId { get; set; }

    /// <summary>
    /// Gets or sets the attributes
    /// </summary>
    public string AttributesXml { get; set; }

    /// <summary>
    /// Gets or sets the stock quantity
    /// </summary>
    public int StockQuantity { get; set; }

    /// <summary>
    /// Gets or sets the SKU
    /// </summary>
    public string Sku { get; set; }

    /// <summary>
    /// Gets or sets the manufacturer part number
    /// </summary>
    public string ManufacturerPartNumber { get; set; }

    /// <summary>
    /// Gets or sets the Global Trade Item Number (GTIN)
    /// </summary>
    public string Gtin { get; set; }

    /// <summary>
    /// Gets or sets the attribute combination price; null when the product price is used
    /// </summary>
    public decimal? OverriddenPrice { get; set; }
}
