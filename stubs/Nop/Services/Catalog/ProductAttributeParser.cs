// Stand-in for nopCommerce: Nop.Services.Catalog.ProductAttributeParser.

using System.Globalization;
using System.Xml.Linq;
using Nop.Core.Domain.Catalog;
using Nop.Data;

namespace Nop.Services.Catalog;

/// <summary>
/// Product attribute parser: reads the attributes XML of nopCommerce
/// (Attributes/ProductAttribute[@ID = mapping id]/ProductAttributeValue/Value)
/// </summary>
public partial class ProductAttributeParser : IProductAttributeParser
{
    #region Fields

    protected readonly IRepository<ProductAttributeValue> _productAttributeValueRepository;

    #endregion

    #region Ctor

    public ProductAttributeParser(IRepository<ProductAttributeValue> productAttributeValueRepository)
    {
        _productAttributeValueRepository = productAttributeValueRepository;
    }

    #endregion

    #region Utilities

    /// <summary>
    /// Gets the selected value identifiers per product attribute mapping
    /// </summary>
    /// <param name="attributesXml">Attributes in XML format</param>
    /// <returns>Pairs of the mapping identifier and the value identifier</returns>
    protected virtual IList<(int MappingId, int ValueId)> ParseValueIds(string attributesXml)
    {
        var result = new List<(int MappingId, int ValueId)>();
        if (string.IsNullOrEmpty(attributesXml))
            return result;

        var root = XDocument.Parse(attributesXml).Root;
        foreach (var attribute in root?.Elements("ProductAttribute") ?? Enumerable.Empty<XElement>())
        {
            if (!int.TryParse(attribute.Attribute("ID")?.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var mappingId))
                continue;

            //only the values of list attributes are identifiers; entered texts are not
            foreach (var value in attribute.Elements("ProductAttributeValue").Elements("Value"))
            {
                if (int.TryParse(value.Value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var valueId))
                    result.Add((mappingId, valueId));
            }
        }

        return result;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Get product attribute values
    /// </summary>
    /// <param name="attributesXml">Attributes in XML format</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the product attribute values</returns>
    public virtual async Task<IList<ProductAttributeValue>> ParseProductAttributeValuesAsync(string attributesXml)
    {
        var values = new List<ProductAttributeValue>();

        foreach (var (mappingId, valueId) in ParseValueIds(attributesXml))
        {
            var value = await _productAttributeValueRepository.GetByIdAsync(valueId);
            if (value != null && value.ProductAttributeMappingId == mappingId)
                values.Add(value);
        }

        return values;
    }

    #endregion
}
