/*
 * Resolves a Walmart item key to a store product and, when the key names a variant, to an
 * attribute combination. The account's ProductKey setting chooses which field the key is matched
 * on. Each strategy tries products first and looks at combinations only when no supported product
 * matched; a combination is kept only if its parent product is supported. As a last try, a key of
 * the form "base-N" is split: the base is resolved recursively and N is read as a combination ID.
 */
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core.Domain.Catalog;
using MelveVo.Plugin.Marketplace.Walmart.Domain;

namespace MelveVo.Plugin.Marketplace.Walmart.Services;

public partial class WalmartManager
{
        #region Products

    /// <summary>
    /// Returns (null, null) when nothing fits; whenever a combination is returned, it belongs to
    /// the returned product.
    /// </summary>
    public async Task<(Product product, ProductAttributeCombination combination)> FindProductByKeyAsync(
        WalmartAccount account, string key)
    {
        // A blank or whitespace-only key matches nothing and never reaches the database.
        if (string.IsNullOrWhiteSpace(key))
            return (null, null);

        Product matchedProduct = null;
        ProductAttributeCombination matchedCombination = null;

        switch (account.ProductKey)
        {
            case ProductKey.Gtin:
                // Deleted products are skipped, and ordering by Id makes the lowest Id win when
                // several products share a GTIN, so repeated lookups return the same product.
                matchedProduct = await _productRepository.Table.Where(product => !product.Deleted && product.Gtin == key)
                    .OrderBy(product => product.Id)
                    .FirstOrDefaultAsync();

                if (!IsSupportedWalmartProduct(matchedProduct))
                {
                    // Combinations are matched here without a deleted check; their parent product
                    // is checked further down before anything is returned.
                    matchedCombination =
                        await _productAttributeCombinationRepository.Table.Where(combination =>
                                combination.Gtin == key)
                            .OrderBy(combination => combination.Id)
                            .FirstOrDefaultAsync();
                }
                break;
            case ProductKey.ManufacturerPartNumber:
                matchedProduct = await _productRepository.Table.Where(product =>
                        !product.Deleted && product.ManufacturerPartNumber == key)
                    .OrderBy(product => product.Id)
                    .FirstOrDefaultAsync();

                if (!IsSupportedWalmartProduct(matchedProduct))
                {
                    matchedCombination =
                        await _productAttributeCombinationRepository.Table.Where(combination =>
                                combination.ManufacturerPartNumber == key)
                            .OrderBy(combination => combination.Id)
                            .FirstOrDefaultAsync();
                }
                break;
            case ProductKey.Id:
                // Id keys are "productId" or "productId-combinationId". For example, "42-7" loads
                // product 42 and combination 7, while "42" loads only the product.
                var keyParts = key.Split('-');

                if (int.TryParse(keyParts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out var productId))
                    matchedProduct = await _productService.GetProductByIdAsync(productId);

                if (keyParts.Length == 2 &&
                    int.TryParse(keyParts[1], NumberStyles.Integer, CultureInfo.InvariantCulture,
                        out var combinationId))
                    matchedCombination =
                        await _productAttributeService.GetProductAttributeCombinationByIdAsync(combinationId);

                // This branch returns directly, so Id keys never reach the suffix fallback. A
                // combination of another product is dropped: if combination 9 belongs to product
                // 43, "42-9" yields product 42 alone.
                if (IsSupportedWalmartProduct(matchedProduct))
                    return (matchedProduct, matchedCombination?.ProductId == matchedProduct.Id ? matchedCombination : null);

                return (null, null);
            default:
                // Any other ProductKey setting matches on SKU, for products and then for
                // combinations.
                matchedProduct = await _productService.GetProductBySkuAsync(key);

                if (!IsSupportedWalmartProduct(matchedProduct))
                    matchedCombination = await _productAttributeService.GetProductAttributeCombinationBySkuAsync(key);
                break;
        }

        // A supported product match wins, and no combination is returned with it.
        if (IsSupportedWalmartProduct(matchedProduct))
            return (matchedProduct, null);

        if (matchedCombination is not null)
        {
            matchedProduct = await _productService.GetProductByIdAsync(matchedCombination.ProductId);

            if (IsSupportedWalmartProduct(matchedProduct))
                return (matchedProduct, matchedCombination);
        }

        //try getting combination by key that ends with its ID (e.g. "key-combinationId")
        var delimiterIndex = key.LastIndexOf('-');

        // Requiring delimiterIndex > 0 stops a leading hyphen from producing an empty base. For
        // example, an unmatched SKU "ABC-57" recurses on "ABC", and combination 57 is accepted
        // only if it belongs to the product found. Each recursion removes one segment, so the
        // depth is bounded by the number of hyphens.
        if (delimiterIndex > 0 && int.TryParse(key.Substring(delimiterIndex + 1), NumberStyles.Integer,
                CultureInfo.InvariantCulture, out var suffixCombinationId))
        {
            var (baseProduct, _) = await FindProductByKeyAsync(account, key.Substring(0, delimiterIndex));

            if (baseProduct is not null)
            {
                matchedCombination =
                    await _productAttributeService.GetProductAttributeCombinationByIdAsync(suffixCombinationId);

                if (baseProduct.Id == matchedCombination?.ProductId)
                    return (baseProduct, matchedCombination);
            }
        }

        return (null, null);
    }

        #endregion
    }
