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
            string s = sku;
            string text = account.SkuPrefix?.Trim();
            if (!string.IsNullOrEmpty(text) && s.StartsWith(text, StringComparison.InvariantCultureIgnoreCase))
            {
                s = s.Substring(text.Length);
            }
            (Product Product, ProductAttributeCombination Combination) tuple = await FindProductByKeyAsync(account, s);
            if (tuple.Product != null && IsSupportedWalmartProduct(tuple.Product) && string.Equals(_listingBuilder.GetSellerSku(account, tuple.Product, tuple.Combination), sku, StringComparison.InvariantCultureIgnoreCase))
            {
                return tuple;
            }
            if (string.IsNullOrEmpty(gtin))
            {
                return (null, null);
            }
            string[] candidates = new string[3]
            {
                gtin,
                gtin.TrimStart('0').PadLeft(12, '0'),
                gtin.TrimStart('0').PadLeft(13, '0')
            }.Distinct().ToArray();
            foreach (Product item in await (from p in _productRepository.Table
                                            where !p.Deleted && candidates.Contains(p.Gtin)
                                            orderby p.Id
                                            select p).ToListAsync())
            {
                if (IsSupportedWalmartProduct(item) && WalmartListingBuilder.NormalizeGtin(item.Gtin) == gtin)
                {
                    return (item, null);
                }
            }
            foreach (ProductAttributeCombination item2 in await (from c in _productAttributeCombinationRepository.Table
                                                                 where candidates.Contains(c.Gtin)
                                                                 orderby c.Id
                                                                 select c).ToListAsync())
            {
                Product product = await _productService.GetProductByIdAsync(item2.ProductId);
                Product arg = product;
                if (IsSupportedWalmartProduct(arg) && WalmartListingBuilder.NormalizeGtin(item2.Gtin) == gtin)
                {
                    return (product, item2);
                }
            }
            return (null, null);
        }
    }
}
