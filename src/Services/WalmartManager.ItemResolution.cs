/*
 * Maps a Walmart seller SKU, with an optional GTIN as a fallback, back to a store product and
 * possibly one of its attribute combinations. The SKU path runs first: it strips the account's SKU
 * prefix, looks the rest up, and accepts the match only if the seller SKU rebuilt from it is the
 * one received. Otherwise the GTIN is matched against products first and then against attribute
 * combinations.
 */
using System.Net.Http.Headers;
using System.Security.Cryptography;
using MelveVo.Plugin.Marketplace.Walmart.Domain;
using Microsoft.Extensions.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Stores;
using Nop.Data;
using Nop.Services.Catalog;
using Nop.Services.Logging;

namespace MelveVo.Plugin.Marketplace.Walmart.Services
{
    public partial class WalmartManager
    {
        public async Task<(Product? Product, ProductAttributeCombination? Combination)> ResolveItemAsync(
            WalmartAccount account,
            string sku,
            string? gtin)
        {
            string key = sku;
            string skuPrefix = account.SkuPrefix?.Trim();
            // The prefix test and the later SKU comparison both ignore case, so "ab-100" and
            // "AB-100" resolve alike.
            if (!string.IsNullOrEmpty(skuPrefix) && key.StartsWith(skuPrefix, StringComparison.InvariantCultureIgnoreCase))
            {
                key = key.Substring(skuPrefix.Length);
            }
            (Product Product, ProductAttributeCombination Combination) match = await FindProductByKeyAsync(account, key);
            // A key hit is accepted only when the seller SKU rebuilt for the match equals the
            // incoming SKU, so a key that happens to match another item is not returned.
            if (match.Product != null && IsSupportedWalmartProduct(match.Product) && string.Equals(_listingBuilder.GetSellerSku(account, match.Product, match.Combination), sku, StringComparison.InvariantCultureIgnoreCase))
            {
                return match;
            }
            if (string.IsNullOrEmpty(gtin))
            {
                return (null, null);
            }
            // Leading zeros are trimmed and the GTIN is re-padded to 12 and 13 digits, e.g.
            // "0012345678905" gives "012345678905" and itself again; Distinct drops the repeat.
            string[] candidates = new string[3]
            {
                gtin,
                gtin.TrimStart('0').PadLeft(12, '0'),
                gtin.TrimStart('0').PadLeft(13, '0')
            }.Distinct().ToArray();
            foreach (Product product in await (from p in _productRepository.Table
                                            where !p.Deleted && candidates.Contains(p.Gtin)
                                            orderby p.Id
                                            select p).ToListAsync())
            {
                // The candidates only narrow the query; the stored GTIN must still normalize to
                // exactly the passed value. The lowest product id wins.
                if (IsSupportedWalmartProduct(product) && WalmartListingBuilder.NormalizeGtin(product.Gtin) == gtin)
                {
                    return (product, null);
                }
            }
            // Combinations are searched only after no product matched, and a combination counts
            // only if its parent product is supported.
            foreach (ProductAttributeCombination combination in await (from c in _productAttributeCombinationRepository.Table
                                                                 where candidates.Contains(c.Gtin)
                                                                 orderby c.Id
                                                                 select c).ToListAsync())
            {
                Product product = await _productService.GetProductByIdAsync(combination.ProductId);
                if (IsSupportedWalmartProduct(product) && WalmartListingBuilder.NormalizeGtin(combination.Gtin) == gtin)
                {
                    return (product, combination);
                }
            }
            return (null, null);
        }
    }
}
