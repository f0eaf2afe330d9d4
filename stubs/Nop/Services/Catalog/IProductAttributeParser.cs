// Stand-in for nopCommerce: Nop.Services.Catalog.IProductAttributeParser.

using Nop.Core.Domain.Catalog;

namespace Nop.Services.Catalog;

/// <summary>
/// Product attribute parser interface
/// </summary>
public partial interface IProductAttributeParser
{
    /// <summary>
    /// Get product attribute values
    /// </summary>
    /// <param name="attributesXml">Attributes in XML format</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the product attribute values</returns>
    Task<IList<ProductAttributeValue>> ParseProductAttributeValuesAsync(string attributesXml);
}
