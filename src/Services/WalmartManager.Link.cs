/*
 * Pages through a Walmart account's offers and ties each one to a local listing row, either
 * refreshing, taking over, creating or leaving it alone. It runs only after the account's
 * credentials and the license check pass, and while it holds the shared listing lock so it cannot
 * overlap other Walmart tasks. For each page, existing listings are fetched by SKU in one batch,
 * and unmatched SKUs are resolved to a product or combination through ResolveItemAsync from the
 * SKU and GTIN. The totals and up to 1000 warning lines are logged at the end, and the returned
 * tuple carries the counts plus any API or exception message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveVo.Plugin.Marketplace.Walmart.Api;
using MelveVo.Plugin.Marketplace.Walmart.Domain;
using Nop.Core.Domain.Catalog;

namespace MelveVo.Plugin.Marketplace.Walmart.Services;

public partial class WalmartManager
{
    /// <summary>
    /// Imports Walmart offers and links them to nopCommerce products by GTIN or marketplace SKU.
    /// </summary>
    public async Task<(int Linked, int Skipped, int Failed, string Error)> LinkItemsAsync(int accountId)
    {
        var account = await _accountService.GetAccountByIdAsync(accountId);
        if (account == null || !WalmartAccountService.HasCredentials(account))
            return (0, 0, 0, "Walmart account not found or credentials are missing.");

        var licenseError = await CheckLicenseAsync();
        if (!string.IsNullOrEmpty(licenseError))
            return (0, 0, 0, licenseError);

        // The lock wait is bounded by a timeout; Release in the finally block runs only on paths
        // where the lock was actually acquired.
        var acquired = await _listingLock.WaitAsync(WalmartDefaults.ManualRunWait);
        if (!acquired)
            return (0, 0, 0, "Another Walmart task is already running.");

        var linked = 0;
        var skipped = 0;
        var failed = 0;
        var warnings = new List<string>();
        string error = null;

        try
        {
            // The inner catch turns exceptions into the returned error, so counts gathered before
            // the failure are still logged and returned.
            try
            {
                string nextCursor = null;
                // The page cap bounds the loop even if the API keeps returning a cursor.
                for (var pageIndex = 0; pageIndex < WalmartDefaults.MaxItemPagesPerLink; pageIndex++)
                {
                    var response = await _walmartHttpClient.GetItemsAsync(account, nextCursor,
                        WalmartDefaults.ItemsPageSize);
                    if (!response.IsSuccess)
                    {
                        // An API error stops paging but keeps the results from earlier pages.
                        error = response.Error;
                        await _logService.LogAsync(account, WalmartLogType.Item, WalmartLogLevel.Error,
                            $"Walmart API error: {response.Error}", response.FormatDetails());
                        break;
                    }

                    // Offers with blank SKUs are dropped, and a null Data or Items gives an empty
                    // list, which ends paging.
                    var items = response.Data?.Items?
                        .Where(item => !string.IsNullOrWhiteSpace(item.Sku))
                        .ToList() ?? new List<ItemResponse>();
                    if (!items.Any())
                        break;

                    var existingRows = await _listingService.GetListingsBySkusAsync(account.Id,
                        items.Select(item => item.Sku.Trim()).ToList());
                    // Grouping case-insensitively and keeping the first row stops ToDictionary
                    // from throwing when stored SKUs differ only by case or repeat.
                    var listingBySku = existingRows
                        .GroupBy(row => row.Sku, StringComparer.InvariantCultureIgnoreCase)
                        .ToDictionary(group => group.Key, group => group.First(), StringComparer.InvariantCultureIgnoreCase);

                    foreach (var item in items)
                    {
                        var sku = item.Sku.Trim();
                        // GTIN wins over UPC; both are normalized and the result may be null,
                        // which then shows as empty in warnings.
                        var gtin = WalmartListingBuilder.NormalizeGtin(item.Gtin)
                            ?? WalmartListingBuilder.NormalizeGtin(item.Upc);

                        // A known SKU counts as linked only when its row had no WPID yet,
                        // otherwise as skipped; either way status is refreshed and price is kept
                        // when the offer has none.
                        if (listingBySku.TryGetValue(sku, out var existingListing))
                        {
                            if (string.IsNullOrEmpty(existingListing.Wpid))
                                linked++;
                            else
                                skipped++;

                            ApplyItemStatus(existingListing, item);
                            existingListing.LastPrice = item.Price?.Amount ?? existingListing.LastPrice;
                            await _listingService.UpdateListingAsync(existingListing);
                            continue;
                        }

                        // The length limit is checked only for SKUs that have no listing yet.
                        if (sku.Length > WalmartDefaults.MaxSkuLength)
                        {
                            failed++;
                            warnings.Add($"SKU '{sku}' gtin={gtin} exceeds {WalmartDefaults.MaxSkuLength} characters.");
                            continue;
                        }

                        var (product, combination) = await ResolveItemAsync(account, sku, gtin);
                        if (product == null)
                        {
                            failed++;
                            warnings.Add($"SKU '{sku}' gtin={gtin}, WPID {item.Wpid} — {item.ProductName}.");
                            continue;
                        }

                        var listing = await _listingService.GetListingAsync(account.Id, product.Id,
                            combination?.Id ?? 0);
                        // A skip marker is deleted so the resolved product can be linked fresh
                        // below.
                        if (IsSkippedProductMarker(listing))
                        {
                            await _listingService.DeleteListingAsync(listing);
                            listing = null;
                        }

                        if (listing != null)
                        {
                            // Only rows with neither a WPID nor a FeedId are taken over; their SKU
                            // is rebound and LastQuantity cleared.
                            if (string.IsNullOrEmpty(listing.Wpid) && string.IsNullOrEmpty(listing.FeedId))
                            {
                                listing.Sku = sku;
                                ApplyItemStatus(listing, item);
                                listing.LastPrice = item.Price?.Amount;
                                listing.LastQuantity = null;
                                await _listingService.UpdateListingAsync(listing);
                                // Recording the row makes a later offer with the same SKU, e.g.
                                // "ab-1" after "AB-1", take the existing-listing path instead of
                                // inserting a second row.
                                listingBySku[sku] = listing;
                                linked++;
                            }
                            else
                            {
                                skipped++;
                                warnings.Add($"SKU '{sku}' gtin={gtin} already bound to product {product.Id} as {listing.Sku}");
                            }

                            continue;
                        }

                        // CombinationId 0 stands for the plain product, the same value used in the
                        // lookup above.
                        var now = DateTime.UtcNow;
                        listing = new WalmartListing
                        {
                            AccountId = account.Id,
                            ProductId = product.Id,
                            CombinationId = combination?.Id ?? 0,
                            Sku = sku,
                            Gtin = gtin,
                            CreatedOnUtc = now,
                            UpdatedOnUtc = now
                        };
                        ApplyItemStatus(listing, item);
                        listing.LastPrice = item.Price?.Amount;
                        await _listingService.InsertListingAsync(listing);
                        listingBySku[sku] = listing;
                        linked++;
                    }

                    // A blank cursor means the last page was read.
                    nextCursor = response.Data?.NextCursor;
                    if (string.IsNullOrWhiteSpace(nextCursor))
                        break;
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                await _logService.LogAsync(account, WalmartLogType.Item, WalmartLogLevel.Error,
                    $"Item link failed: {ex.Message}", ex.ToString());
            }
        }
        finally
        {
            _listingLock.Release();
        }

        // Any failure raises the summary to Warning, and only the first 1000 warnings go into the
        // details.
        await _logService.LogAsync(account, WalmartLogType.Item, failed > 0 ? WalmartLogLevel.Warning : WalmartLogLevel.Information,
            $"Walmart item link: {linked} linked, {skipped} skipped, {failed} failed",
            warnings.Any() ? string.Join(Environment.NewLine, warnings.Take(1000)) : null);

        // Error is null when every page succeeded.
        return (linked, skipped, failed, error);
    }
}
