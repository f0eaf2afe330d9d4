/*
 * Maps a Walmart order line to a nop product and an optional attribute combination. The lookups
 * run in turn: the account's listing mapping for the SKU, a lookup by the SKU with the account
 * prefix removed, then a product already created under the unknown-product SKU. When none of these
 * yields a valid order product, the account's UnknownProductBehaviour decides the result. It
 * either reuses or creates one shared virtual product, returns no product to skip the order, or
 * creates an unpublished product named and priced from the line.
 */
using System.Collections.Concurrent;
using System.Text.Json;
using MelveVo.Plugin.Marketplace.Walmart.Api;
using MelveVo.Plugin.Marketplace.Walmart.Domain;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Shipping;
using Nop.Services.Catalog;
using Nop.Services.Directory;
using Nop.Services.Helpers;
using Nop.Services.Localization;
using Nop.Services.Orders;
using Nop.Services.Security;
using Nop.Services.Shipping;
using Nop.Services.Stores;
using Address = Nop.Core.Domain.Common.Address;

namespace MelveVo.Plugin.Marketplace.Walmart.Services;

public partial class WalmartManager
{
    /// <summary>Finds the Nop product and the configured attribute combination matching the Walmart reference.</summary>
    private async Task<(Product Product, ProductAttributeCombination Combination)> ResolveOrderLineProductAsync(WalmartAccount account, OrderLineDto line)
    {
        // A missing item or SKU becomes an empty string, so the lookups below run with an empty
        // key rather than failing.
        var sku = line.Item?.Sku?.Trim() ?? string.Empty;

        // A listing mapping wins over every other lookup. Its combination is fetched only when
        // CombinationId is positive; otherwise the combination is null.
        var mapping = await _listingService.GetListingBySkuAsync(account.Id, sku);
        if (mapping != null)
        {
            var mappedProduct = await _productService.GetProductByIdAsync(mapping.ProductId);
            if (IsValidOrderProduct(mappedProduct))
                return (mappedProduct, mapping.CombinationId > 0
                    ? await _productAttributeService.GetProductAttributeCombinationByIdAsync(mapping.CombinationId)
                    : null);
        }

        // The prefix is stripped case-insensitively, so prefix "ABC-" with SKU "abc-123" gives key
        // "123". A SKU without the prefix is looked up unchanged.
        var key = sku;
        var skuPrefix = account.SkuPrefix?.Trim();
        if (!string.IsNullOrEmpty(skuPrefix) && key.StartsWith(skuPrefix, StringComparison.InvariantCultureIgnoreCase))
            key = key[skuPrefix.Length..];

        var (resolvedProduct, combination) = await FindProductByKeyAsync(account, key);
        if (IsValidOrderProduct(resolvedProduct))
            return (resolvedProduct, combination);

        // Products for unknown SKUs are stored under the prefixed full Walmart SKU, so a later
        // order for the same SKU finds the product created earlier instead of inserting another.
        var unknownSku = $"{WalmartDefaults.UnknownProductSkuPrefix}{sku}";
        var unknown = await _productService.GetProductBySkuAsync(unknownSku);
        if (IsValidOrderProduct(unknown))
            return (unknown, null);

        switch (account.UnknownProductBehaviour)
        {
            case UnknownProductBehaviour.UseOneVirtualProduct:
            {
                // One shared product is reused for all unknown SKUs. It is created with a zero
                // price only when it is missing or not valid for orders.
                var virtualProduct = await _productService.GetProductBySkuAsync(WalmartDefaults.VirtualProductSku);
                if (!IsValidOrderProduct(virtualProduct))
                {
                    virtualProduct = CreateUnpublishedProduct(WalmartDefaults.VirtualProductSku,
                        WalmartDefaults.VirtualProductName, decimal.Zero);
                    await _productService.InsertProductAsync(virtualProduct);
                }

                return (virtualProduct, null);
            }

            case UnknownProductBehaviour.SkipOrder:
                return (null, null);

            default:
            {
                // The name falls back to "Walmart " plus the SKU when Walmart sends no product
                // name.
                var name = string.IsNullOrWhiteSpace(line.Item?.ProductName) ? $"Walmart {sku}".Trim() : line.Item.ProductName.Trim();
                var chargeAmount = line.Charges?.Charge?.FirstOrDefault(charge =>
                        string.Equals(charge.ChargeName, WalmartDefaults.ChargeNameItemPrice,
                            StringComparison.InvariantCultureIgnoreCase))
                    ?.ChargeAmount;

                // The quantity passed to GetUnitAmount is floored at 1, so a missing or zero
                // quantity never reaches it. The result is rounded to two decimals as the new
                // product's price.
                var unitPrice = GetUnitAmount(ParseAmount(chargeAmount),
                    Math.Max(1, ApiConverter.ParseQuantity(line.OrderLineQuantity?.Amount)));
                var dynamicProduct = CreateUnpublishedProduct(unknownSku, name, Math.Round(unitPrice, 2));
                await _productService.InsertProductAsync(dynamicProduct);

                await _logService.LogAsync(account, WalmartLogType.OrderImport, WalmartLogLevel.Warning,
                    $"Unknown Walmart SKU '{sku}' imported as '{name}'.", productId: dynamicProduct.Id, sku: sku);

                return (dynamicProduct, null);
            }
        }
    }
}
