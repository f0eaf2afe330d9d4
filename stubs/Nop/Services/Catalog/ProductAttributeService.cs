// Stand-in for nopCommerce: Nop.Services.Catalog.ProductAttributeService.

using Nop.Core.Domain.Catalog;
using Nop.Data;

namespace Nop.Services.Catalog;

/// <summary>
/// Product attribute service
/// </summary>
public partial class ProductAttributeService : IProductAttributeService
{
    #region Fields

    protected readonly IRepository<ProductAttributeCombination> _productAttributeCombinationRepository;

    #endregion

    #region Ctor

    public ProductAttributeService(IRepository<ProductAttributeCombination> productAttributeCombinationRepository)
    {
        _productAttributeCombinationRepository = productAttributeCombinationRepository;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gets all product attribute combinations
    /// </summary>
    /// <param name="productId">Product identifier</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the product attribute combinations</returns>
    public virtual async Task<IList<ProductAttributeCombination>> GetAllProductAttributeCombinationsAsync(int productId)
    {
        if (productId == 0)
            return new List<ProductAttributeCombination>();

        return await _productAttributeCombinationRepository.GetAllAsync(query => query
            .Where(combination => combination.ProductId == productId)
            .OrderBy(combination => combination.Id));
    }

    /// <summary>
    /// Gets a product attribute combination
    /// </summary>
    /// <param name="productAttributeCombinationId">Product attribute combination identifier</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the product attribute combination</returns>
    public virtual async Task<ProductAttributeCombination> GetProductAttributeCombinationByIdAsync(int productAttributeCombinationId)
    {
        return await _productAttributeCombinationRepository.GetByIdAsync(productAttributeCombinationId);
    }

    /// <summary>
    /// Gets a product attribute combination by SKU
    /// </summary>
    /// <param name="sku">SKU</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the product attribute combination</returns>
    public virtual async Task<ProductAttributeCombination> GetProductAttributeCombinationBySkuAsync(string sku)
    {
        if (string.IsNullOrEmpty(sku))
            return null;

        sku = sku.Trim();

        return await _productAttributeCombinationRepository.Table
            .OrderBy(combination => combination.Id)
            .FirstOrDefaultAsync(combination => combination.Sku == sku);
    }

    #endregion
}
