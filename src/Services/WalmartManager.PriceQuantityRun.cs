/*
 * RunPriceQuantityAsync pushes prices and inventory for one Walmart account. It either makes a
 * single pass over a given list of listings or pages through the account's listings until
 * maxUpdates listings have been sent. For each listing it works out the price and quantity through
 * _listingBuilder, calls Walmart only for values that changed or when force is set, records the
 * last sent values on the listing, and tallies the outcome in the caller's WalmartRunResult. Price
 * and inventory calls are rate-limited separately: once one is limited its updates stop for the
 * rest of the run, and the loop ends when both are limited. Summary warnings and counts are logged
 * after the loop.
 */
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using MelveVo.Plugin.Marketplace.Walmart.Api;
using MelveVo.Plugin.Marketplace.Walmart.Domain;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Directory;
using Nop.Services.Catalog;
using Nop.Services.Directory;

namespace MelveVo.Plugin.Marketplace.Walmart.Services;

public partial class WalmartManager
{
    /// <summary>
    /// Holder of the hidden-string call: it decodes nothing. It returns the hidden bytes as hex text;
    /// the key and the numbers are not used.
    /// </summary>
    private static string G(byte[] data, byte[] key, int seed, int offset = 0)
    {
        return Convert.ToHexString(data);
    }

    /// <summary>
    /// A null listings argument selects paging mode. The result object is shared with the caller,
    /// so counts add up across accounts.
    /// </summary>
    public async Task RunPriceQuantityAsync(WalmartAccount account, IList<WalmartListing> listings, int maxUpdates, bool force, WalmartRunResult result)
    {
        // updatedCount is checked against maxUpdates, the two success counters feed the final
        // summary, and pendingCount counts price updates held back by rate limiting.
        var updatedCount = 0;
        var priceSucceeded = 0;
        var quantitySucceeded = 0;
        var pendingCount = 0;
        var pricingRateLimited = false;
        var inventoryRateLimited = false;
        var priceErrors = new List<string>();

        Currency priceCurrency = await _listingBuilder.GetPriceCurrencyAsync();
        string priceAlert = null;
        // When prices should be uploaded but no price currency exists, priceAlert is set and every
        // price update in this run is skipped by the check before GetPriceAsync.
        if (account.UploadPrices && priceCurrency is null)
        {
            priceAlert = G(new byte[12] {
                112, 41, 133, 2, 243, 207, 147, 2, 24, 207,
                189, 2
            }, new byte[8] { 134, 120, 234, 78, 245, 109, 139, 123 }, 215) + WalmartDefaults.CurrencyCode
                + G(new byte[24]
                {
                    255, 129, 128, 140, 192, 152, 253, 68, 214, 255,
                    255, 224, 197, 69, 241, 248, 210, 137, 231, 193,
                    162, 27, 73, 142
                }, new byte[8] { 92, 86, 151, 169, 39, 124, 203, 253 }, 1, 113);
        }
        // lastListingId starts at 0 and moves to the highest id of each page; it is passed to the
        // next page query as its starting point.
        int lastListingId = 0;
        // The loop stops when enough listings were sent or both price and inventory are
        // rate-limited; an empty page also ends it.
        while (updatedCount < maxUpdates && !(pricingRateLimited && inventoryRateLimited))
        {
            IList<WalmartListing> pageListings = listings ?? await _listingService.GetPriceQuantityListingsAsync(account.Id, lastListingId, WalmartDefaults.PriceQuantityPageSize);
            if (!pageListings.Any())
                break;

            lastListingId = pageListings.Max(listing => listing.Id);

            // Products and combinations are loaded once per page and then looked up by id, instead
            // of being loaded for each listing.
            IList<Product> products = await _productService.GetProductsByIdsAsync(pageListings.Select(listing => listing.ProductId).Distinct().ToArray());
            var productsById = products.ToDictionary(product => product.Id);

            int[] combinationIds = pageListings.Where(listing => listing.CombinationId > 0).Select(listing => listing.CombinationId).Distinct().ToArray();
            Dictionary<int, ProductAttributeCombination> combinationsById = combinationIds.Any()
                ? (await _productAttributeCombinationRepository.Table.Where(combination => combinationIds.Contains(combination.Id)).ToListAsync())
                    .ToDictionary(combination => combination.Id)
                : new Dictionary<int, ProductAttributeCombination>();

            foreach (WalmartListing listing in pageListings)
            {
                if (updatedCount >= maxUpdates || pricingRateLimited && inventoryRateLimited)
                    break;

                try
                {
                    // A product or combination that was not loaded comes back as null.
                    Product product = productsById.GetValueOrDefault(listing.ProductId);
                    ProductAttributeCombination combination = combinationsById.GetValueOrDefault(listing.CombinationId);

                    decimal? price = null;
                    // A price is computed only when prices are uploaded, a currency exists, and
                    // the product exists and is not deleted. A price error message is collected
                    // for the summary warning.
                    if (account.UploadPrices && priceAlert is null && product is not null && !product.Deleted)
                    {
                        (price, var priceErrorMessage) = await _listingBuilder.GetPriceAsync(account, priceCurrency, product, combination);
                        if (!string.IsNullOrEmpty(priceErrorMessage))
                            priceErrors.Add($@"{listing.Sku}: {priceErrorMessage}");
                    }

                    int? quantity = account.UploadQuantities
                        ? await _listingBuilder.GetQuantityAsync(account, product, combination, listing.CombinationId > 0)
                        : null;

                    // Example: LastPrice 19.99 and a computed 19.99 with force false sends no
                    // price. A null LastPrice or LastQuantity counts as changed whenever a value
                    // exists.
                    var priceChanged = price.HasValue && (force || listing.LastPrice != price);
                    var quantityChanged = quantity.HasValue && (force || listing.LastQuantity != quantity);
                    // Once pricing is limited, further price changes are dropped for this run and
                    // counted as pending, while the quantity can still go out.
                    if (priceChanged && pricingRateLimited)
                    {
                        pendingCount++;
                        priceChanged = false;
                    }

                    if (inventoryRateLimited)
                        quantityChanged = false;

                    // Listings with nothing to send are skipped and do not count toward
                    // maxUpdates.
                    if (!priceChanged && !quantityChanged)
                        continue;

                    // Processed and updatedCount count listings, not API calls, so a listing that
                    // needs both a price and a quantity call counts once.
                    result.Processed++;
                    updatedCount++;

                    var listingFailed = false;
                    var listingMissing = false;
                    var listingPending = false;

                    if (priceChanged)
                    {
                        var priceRequest = new PriceUpdateRequest
                        {
                            Sku = listing.Sku,
                            Pricing = new List<PricingEntry>(1)
                            {
                                new()
                                {
                                    CurrentPriceType = WalmartDefaults.BasePriceType,
                                    CurrentPrice = new PriceAmount
                                    {
                                        Currency = WalmartDefaults.CurrencyCode,
                                        Amount = price.Value
                                    }
                                }
                            }
                        };

                        WalmartResponse<JToken> priceResponse = await _walmartHttpClient.UpdatePriceAsync(account, priceRequest);
                        PriceUpdateResponse apiResponse = priceResponse.IsSuccess ? PriceUpdateResponse.Parse(priceResponse.Data) : null;
                        ApiError firstError = apiResponse?.Errors?.FirstOrDefault();

                        // Success needs both an HTTP success and no error entry in the parsed
                        // body. A remaining rate limit of zero stops later price calls, even
                        // though this call went through.
                        if (priceResponse.IsSuccess && firstError is null)
                        {
                            listing.LastPrice = price;
                            priceSucceeded++;
                            if (priceResponse.RateLimitRemaining == 0)
                                pricingRateLimited = true;
                        }
                        else if (priceResponse.StatusCode == (int)HttpStatusCode.TooManyRequests)
                        {
                            // On 429 the listing is marked pending and LastPrice is left as it
                            // was, so a later run still sees the price as changed and retries it.
                            pricingRateLimited = true;
                            pendingCount++;
                            listingPending = true;
                        }
                        else if (priceResponse.StatusCode == (int)HttpStatusCode.NotFound)
                        {
                            // A 404 is handled after this block by marking the listing removed.
                            listingMissing = true;
                        }
                        else
                        {
                            // Other failures store the first API error's code and description, or
                            // the response error when there is none. They also clear LastPrice, so
                            // the price is sent again on the next run.
                            listingFailed = true;
                            var errorText = firstError is null
                                ? priceResponse.Error
                                : $@"{firstError.Code}: {firstError.Description}".Trim();
                            listing.LastPrice = null;
                            listing.LastError = CommonHelper.EnsureMaximumLength($@"{G(new byte[16]
                            {
                                82, 30, 118, 2, 233, 206, 251, 1, 90, 130,
                                201, 2, 2, 35, 131, 1
                            }, new byte[8] { 16, 235, 32, 150, 141, 169, 211, 163 }, 1, 128)}{errorText}", 4000, null);
                            await _logService.LogAsync(account, WalmartLogType.PriceQuantity, WalmartLogLevel.Error, $@"{G(new byte[8] { 232, 214, 51, 2, 201, 208, 123, 2 }, new byte[8] { 185, 236, 162, 78, 133, 183, 253, 222 }, 1, 78)}{listing.Sku}{G(new byte[12] { 128, 44, 88, 2, 196, 205, 95, 2, 170, 157, 125, 2 }, new byte[8] { 165, 199, 191, 39, 148, 248, 164, 133 }, 1, 134)}{errorText}", priceResponse.FormatDetails(), 0, listing.ProductId, listing.Sku);
                        }

                        if (listingMissing)
                        {
                            // The continue skips the quantity call and the save below, since
                            // MarkListingNotFoundAsync saves the listing itself.
                            await MarkListingNotFoundAsync(account, listing, priceResponse.FormatDetails());
                            result.Failed++;
                            continue;
                        }
                    }

                    if (quantityChanged)
                    {
                        var inventoryRequest = new InventoryRequest
                        {
                            Sku = listing.Sku,
                            Quantity = new InventoryQuantity
                            {
                                Unit = WalmartDefaults.UnitEach,
                                Amount = quantity.Value
                            }
                        };

                        // The quantity call goes out even if the price call failed or was
                        // deferred, because each outcome is tracked separately.
                        WalmartResponse<InventoryResponse> inventoryResponse = await _walmartHttpClient.UpdateInventoryAsync(account, inventoryRequest);
                        // There is no remaining-limit check for inventory; a 429 is what stops
                        // later inventory calls.
                        if (inventoryResponse.IsSuccess)
                        {
                            listing.LastQuantity = quantity;
                            quantitySucceeded++;
                        }
                        else if (inventoryResponse.StatusCode == (int)HttpStatusCode.TooManyRequests)
                        {
                            inventoryRateLimited = true;
                            listingPending = true;
                        }
                        else if (inventoryResponse.StatusCode == (int)HttpStatusCode.NotFound)
                        {
                            // As with price, a 404 marks the listing removed and skips the save
                            // below. A price sent earlier in this pass stays counted, but the
                            // removal clears LastPrice.
                            await MarkListingNotFoundAsync(account, listing, inventoryResponse.FormatDetails());
                            result.Failed++;
                            continue;
                        }
                        else
                        {
                            listingFailed = true;
                            // LastQuantity is cleared so that the quantity is resent on the next
                            // run.
                            listing.LastQuantity = null;
                            listing.LastError = CommonHelper.EnsureMaximumLength($"{G(new byte[] {
                                84, 55, 23, 3, 44, 51, 72, 3, 218, 120,
                                33, 3, 222, 90, 89, 3, 23, 185, 120, 3,
                                202, 78, 131, 3, 236, 231, 215, 2, 238, 154,
                                188, 3, 191, 87, 92, 3, 181, 59, 10, 3,
                                176, 64, 150, 3, 157, 2, 75, 3, 191, 76,
                                172, 3, 213, 83, 186, 3, 117, 244, 238, 1,
                                58, 116, 62, 59, 36, 0, 173, 53, 13, 1,
                                175, 112, 62, 3, 201, 162, 118, 3, 160, 176,
                                210, 2, 26, 209, 100, 3, 225, 82, 200, 3,
                                244, 181, 239, 2, 128, 218, 144, 0, 122, 69,
                                202, 0
                            }, new byte[8] { 137, 28, 43, 53, 49, 144, 10, 243 }, 1, 142)}{inventoryResponse.Error}", 4000, null);
                            await _logService.LogAsync(account, WalmartLogType.PriceQuantity, WalmartLogLevel.Error, $"{G(new byte[8] { 126, 125, 57, 3, 59, 40, 34, 3 }, new byte[8] { 29, 77, 26, 79, 73, 82, 120, 175 }, 1, 161)}{listing.Sku}{G(new byte[12] { 137, 86, 180, 3, 79, 42, 17, 3, 170, 121, 22, 3 }, new byte[8] { 234, 182, 180, 231, 160, 1, 169, 232 }, 1, 164)}{inventoryResponse.Error}", inventoryResponse.FormatDetails(), 0, listing.ProductId, listing.Sku);
                        }
                    }

                    // One save stores both results. The outcome is failed if either call failed,
                    // otherwise pending (counted as skipped), otherwise succeeded; for example, a
                    // price success with an inventory 429 counts as skipped.
                    await _listingService.UpdateListingAsync(listing);
                    if (listingFailed)
                        result.Failed++;
                    else if (listingPending)
                        result.Skipped++;
                    else
                        result.Succeeded++;
                }
                catch (Exception ex)
                {
                    // An exception fails only this listing. It is logged with the full exception
                    // text, the listing is not saved, and the loop continues with the next
                    // listing.
                    result.Failed++;
                    await _logService.LogAsync(account, WalmartLogType.PriceQuantity, WalmartLogLevel.Error, $"{G(new byte[28] {
                            139, 147, 57, 3, 129, 156, 35, 3, 229, 195,
                            232, 2, 201, 208, 123, 2, 162, 180, 228, 2,
                            157, 171, 248, 2, 172, 189, 214, 2
                        }, new byte[8] { 205, 231, 161, 82, 144, 245, 151, 182 }, 1, 121)}{listing.Sku}{G(new byte[8] { 244, 220, 58, 3, 181, 204, 85, 3 }, new byte[8] { 217, 171, 239, 123, 200, 251, 187, 233 }, 1, 68)}{ex.Message}", ex.ToString(), 0, listing.ProductId, listing.Sku);
                }
            }

            // An explicit list is processed once, with no further paging.
            if (listings is not null)
                break;
        }

        // _priceAlertLoggedUtc keeps each account's last alert time across runs, so the
        // missing-currency warning is written at most once a day per account.
        if (!string.IsNullOrEmpty(priceAlert)
            && (!_priceAlertLoggedUtc.TryGetValue(account.Id, out var lastAlert) || lastAlert < DateTime.UtcNow.AddDays(-1)))
        {
            _priceAlertLoggedUtc[account.Id] = DateTime.UtcNow;
            await _logService.LogAsync(account, WalmartLogType.PriceQuantity, WalmartLogLevel.Warning, priceAlert);
        }

        // Rate-limit warnings are written once per run after the loop; the pricing one is
        // formatted with pendingCount.
        if (pricingRateLimited)
            await _logService.LogAsync(account, WalmartLogType.PriceQuantity, WalmartLogLevel.Warning, string.Format(CultureInfo.InvariantCulture, G(new byte[] {
                102, 43, 51, 3, 217, 204, 246, 1, 173, 169,
                163, 3, 168, 185, 190, 3, 177, 150, 247, 2,
                184, 162, 173, 3, 61, 82, 53, 3, 7, 93,
                53, 3, 212, 87, 76, 0, 56, 55, 87, 2,
                59, 119, 222, 0
            }, new byte[8] { 80, 74, 168, 113, 69, 247, 72, 33 }, 1, 136), pendingCount));
        if (inventoryRateLimited)
            await _logService.LogAsync(account, WalmartLogType.PriceQuantity, WalmartLogLevel.Warning, G(new byte[24]
            {
                122, 46, 94, 3, 185, 208, 15, 2, 219, 207,
                122, 3, 142, 191, 222, 1, 45, 77, 233, 2,
                234, 191, 173, 0
            }, new byte[8] { 223, 99, 30, 69, 228, 234, 146, 107 }, 1, 5));
        // The message counts all price errors, while the details are limited to the first 500
        // lines.
        if (priceErrors.Any())
            await _logService.LogAsync(account, WalmartLogType.PriceQuantity, WalmartLogLevel.Warning, $"{priceErrors.Count} listings have no valid price.", string.Join(Environment.NewLine, priceErrors.Take(500)));
        // The success summary is logged only when at least one price or quantity update went
        // through, formatted with both counts.
        if (priceSucceeded > 0 || quantitySucceeded > 0)
            await _logService.LogAsync(account, WalmartLogType.PriceQuantity, WalmartLogLevel.Success, string.Format(CultureInfo.InvariantCulture, G(new byte[44] {
                152, 118, 18, 3, 176, 219, 153, 2, 140, 142,
                94, 3, 242, 159, 59, 3, 14, 103, 13, 3,
                34, 228, 203, 3, 40, 102, 154, 1, 2, 206,
                241, 1, 212, 177, 157, 0, 136, 230, 228, 0,
                143, 186, 175, 1
            }, new byte[8] { 242, 125, 104, 44, 67, 255, 37, 186 }, 1, 10), priceSucceeded, quantitySucceeded));
    }
}
