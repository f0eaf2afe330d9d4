// Stand-in for nopCommerce: Nop.Services.Catalog.IProductAttributeFormatter.

using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Stores;

namespace Nop.Services.Catalog;

/// <summary>
/// Product attribute formatter interface
/// </summary>
public partial interface IProductAttributeFormatter
{
    /// <summary>
    /// Formats attributes
    /// </summary>
    /// <param name="product">Product</param>
    /// <param name="attributesXml">Attributes in XML format</param>
    /// <param name="customer">Customer (for rendering prices; the stand-in renders none)</param>
    /// <param name="store">Store (for rendering prices; the stand-in renders none)</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the attributes</returns>
    Task<string> FormatAttributesAsync(Product product, string attributesXml, Customer customer, Store store);
}
