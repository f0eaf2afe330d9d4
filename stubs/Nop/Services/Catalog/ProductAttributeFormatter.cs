// Stand-in for nopCommerce: Nop.Services.Catalog.ProductAttributeFormatter.

using System.Net;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Stores;
using Nop.Data;

namespace Nop.Services.Catalog;

/// <summary>
/// Product attribute formatter: "attribute: value" lines joined by a line break
/// </summary>
public partial class ProductAttributeFormatter : IProductAttributeFormatter
{
    #region Fields

    protected readonly IProductAttributeParser _productAttributeParser;
    protected readonly IRepository<ProductAttribute> _productAttributeRepository;
    protected readonly IRepository<ProductAttributeMapping> _productAttributeMappingRepository;

    #endregion

    #region Ctor

    public ProductAttributeFormatter(IProductAttributeParser productAttributeParser,
        IRepository<ProductAttribute> productAttributeRepository,
        IRepository<ProductAttributeMapping> productAttributeMappingRepository)
    {
        _productAttributeParser = productAttributeParser;
        _productAttributeRepository = productAttributeRepository;
        _productAttributeMappingRepository = productAttributeMappingRepository;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Formats attributes
    /// </summary>
    /// <param name="product">Product</param>
    /// <param name="attributesXml">Attributes in XML format</param>
    /// <param name="customer">Customer (for rendering prices; the stand-in renders none)</param>
    /// <param name="store">Store (for rendering prices; the stand-in renders none)</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the attributes</returns>
    public virtual async Task<string> FormatAttributesAsync(Product product, string attributesXml, Customer customer, Store store)
    {
        ArgumentNullException.ThrowIfNull(product);

        var lines = new List<string>();
        foreach (var value in await _productAttributeParser.ParseProductAttributeValuesAsync(attributesXml))
        {
            var mapping = await _productAttributeMappingRepository.GetByIdAsync(value.ProductAttributeMappingId);
            if (mapping == null || mapping.ProductId != product.Id)
                continue;

            var attribute = await _productAttributeRepository.GetByIdAsync(mapping.ProductAttributeId);
            lines.Add(WebUtility.HtmlEncode($"{attribute?.Name}: {value.Name}"));
        }

        return string.Join("<br />", lines);
    }

    #endregion
}
