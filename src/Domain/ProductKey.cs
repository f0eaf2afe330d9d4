namespace MelveVo.Plugin.Marketplace.Walmart.Domain;

/// <summary>
/// Represents the product value used as the Walmart seller SKU
/// </summary>
public enum ProductKey
{
    /// <summary>
    /// Product (or combination) SKU
    /// </summary>
    Sku = 0,

    /// <summary>
    /// Product (or combination) GTIN
    /// </summary>
    Gtin = 1,

    /// <summary>
    /// Product (or combination) manufacturer part number
    /// </summary>
    ManufacturerPartNumber = 2,

    /// <summary>
    /// Product identifier ("productId-combinationId" for a combination)
    /// </summary>
    Id = 3
}
