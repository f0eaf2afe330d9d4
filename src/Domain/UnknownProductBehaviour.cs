namespace MelveVo.Plugin.Marketplace.Walmart.Domain;

/// <summary>
/// Represents what an order import does with a line whose product is not found in the store
/// </summary>
public enum UnknownProductBehaviour
{
    /// <summary>
    /// Create an unpublished product for the unknown SKU
    /// </summary>
    CreateProduct = 0,

    /// <summary>
    /// Put the line on one shared unpublished product
    /// </summary>
    UseOneVirtualProduct = 1,

    /// <summary>
    /// Do not import the order
    /// </summary>
    SkipOrder = 2
}
