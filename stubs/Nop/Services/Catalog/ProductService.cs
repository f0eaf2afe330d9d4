// Stand-in for nopCommerce: Nop.Services.Catalog.ProductService.

using Nop.Core.Domain.Catalog;
using Nop.Data;

namespace Nop.Services.Catalog;

/// <summary>
/// Product service: products and their stock
/// </summary>
public partial class ProductService : IProductService
{
    #region Fields

    protected readonly IProductAttributeService _productAttributeService;
    protected readonly IRepository<Product> _productRepository;
    protected readonly IRepository<ProductAttributeCombination> _productAttributeCombinationRepository;

    #endregion

    #region Ctor

    public ProductService(IProductAttributeService productAttributeService,
        IRepository<Product> productRepository,
        IRepository<ProductAttributeCombination> productAttributeCombinationRepository)
    {
        _productAttributeService = productAttributeService;
        _productRepository = productRepository;
        _productAttributeCombinationRepository = productAttributeCombinationRepository;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gets product
    /// </summary>
    /// <param name="productId">Product identifier</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the product</returns>
    public virtual async Task<Product> GetProductByIdAsync(int productId)
    {
        return await _productRepository.GetByIdAsync(productId);
    }

    /// <summary>
    /// Get products by identifiers
    /// </summary>
    /// <param name="productIds">Product identifiers</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the products</returns>
    public virtual async Task<IList<Product>> GetProductsByIdsAsync(int[] productIds)
    {
        return await _productRepository.GetByIdsAsync(productIds);
    }

    /// <summary>
    /// Gets a product by SKU
    /// </summary>
    /// <param name="sku">SKU</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the product</returns>
    public virtual async Task<Product> GetProductBySkuAsync(string sku)
    {
        if (string.IsNullOrEmpty(sku))
            return null;

        sku = sku.Trim();

        return await _productRepository.Table
            .OrderBy(product => product.Id)
            .FirstOrDefaultAsync(product => !product.Deleted && product.Sku == sku);
    }

    /// <summary>
    /// Inserts a product
    /// </summary>
    /// <param name="product">Product</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task InsertProductAsync(Product product)
    {
        await _productRepository.InsertAsync(product);
    }

    /// <summary>
    /// Get total quantity
    /// </summary>
    /// <param name="product">Product</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the result</returns>
    public virtual Task<int> GetTotalStockQuantityAsync(Product product)
    {
        ArgumentNullException.ThrowIfNull(product);

        //the stand-in keeps no warehouses: the stock of the product is the total
        return Task.FromResult(product.ManageInventoryMethod == ManageInventoryMethod.ManageStock ? product.StockQuantity : 0);
    }

    /// <summary>
    /// Adjust inventory
    /// </summary>
    /// <param name="product">Product</param>
    /// <param name="quantityToChange">Quantity to increase or decrease</param>
    /// <param name="attributesXml">Attributes in XML format</param>
    /// <param name="message">Message for the stock quantity history (the stand-in keeps no history)</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task AdjustInventoryAsync(Product product, int quantityToChange, string attributesXml = "", string message = "")
    {
        ArgumentNullException.ThrowIfNull(product);

        if (quantityToChange == 0)
            return;

        if (product.ManageInventoryMethod == ManageInventoryMethod.ManageStock)
        {
            product.StockQuantity += quantityToChange;
            await _productRepository.UpdateAsync(product);
        }

        if (product.ManageInventoryMethod == ManageInventoryMethod.ManageStockByAttributes)
        {
            var combination = (await _productAttributeService.GetAllProductAttributeCombinationsAsync(product.Id))
                .FirstOrDefault(combination => string.Equals(combination.AttributesXml?.Trim(), attributesXml?.Trim(), StringComparison.Ordinal));
            if (combination == null)
                return;

            combination.StockQuantity += quantityToChange;
            await _productAttributeCombinationRepository.UpdateAsync(combination);
        }
    }

    #endregion
}
