/*
 * Three jobs on the manager live here. The first clears buyer personal data from old Walmart
 * orders in batches. The second starts price and quantity pushes to Walmart, either on schedule
 * across accounts or on demand for chosen listings. The third holds tracking helpers that choose a
 * carrier and record failed tracking attempts. Both push entry points must acquire
 * _priceQuantityLock and release it in a finally block; scheduled runs give up at once when the
 * lock is held, while on-demand runs wait up to ManualRunWait. Each entry point hands the work to
 * RunPriceQuantityAsync and gathers counts and errors in one WalmartRunResult.
 */
using MelveVo.Plugin.Marketplace.Walmart.Domain;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Shipping;
using Nop.Services.Catalog;
using Nop.Services.Common;
using Nop.Services.Customers;
using Nop.Services.Directory;
using Nop.Services.Localization;
using Nop.Services.Orders;
using Nop.Services.Security;

namespace MelveVo.Plugin.Marketplace.Walmart.Services;

public partial class WalmartManager
{
    #region Cleanup

    /// <summary>
    /// Zero or negative retention turns cleanup off. Otherwise the cutoff is now minus the
    /// retention period, for example 30 days back. At most PiiCleanupBatchSize records are handled
    /// per call, so a large backlog clears over several calls.
    /// </summary>
    public virtual async Task DeletePersonalDataAsync()
    {
        var settings = await LoadSettingsAsync();
        if (settings.PiiRetentionDays <= 0)
            return;

        var records = await _walmartOrderService.GetOrdersForPiiCleanupAsync(
            DateTime.UtcNow.AddDays(-settings.PiiRetentionDays), WalmartDefaults.PiiCleanupBatchSize);

        if (!records.Any())
            return;

        foreach (var record in records)
        {
            var order = await _orderService.GetOrderByIdAsync(record.OrderId);
            if (order is not null)
            {
                // Retention is applied to both the billing and the shipping address of the linked
                // order.
                await ApplyWalmartPiiRetentionAsync(order.BillingAddressId);
                await ApplyWalmartPiiRetentionAsync(order.ShippingAddressId);
            }

            // The record is stamped even when its order no longer exists, so records with missing
            // orders are marked as handled too.
            record.PiiDeletedOnUtc = DateTime.UtcNow;
            await _walmartOrderService.UpdateAsync(record);
        }

        await _logService.LogAsync(null, WalmartLogType.General, WalmartLogLevel.Information,
            $"Removed buyer personal data from {records.Count} order(s) older than {settings.PiiRetentionDays} days.");
    }

    #endregion

    #region Price & Quantity

    /// <summary>
    /// Called after Walmart answers not found. It sets the listing to Removed, clears the last sent
    /// price and quantity, saves it and logs a warning; callers count the listing as failed.
    /// </summary>
    protected virtual async Task MarkListingNotFoundAsync(WalmartAccount account, WalmartListing listing, string details)
    {
        listing.Status = WalmartListingStatus.Removed;
        listing.LastError = "The listing no longer exists on Walmart.";
        listing.LastPrice = null;
        listing.LastQuantity = null;
        await _listingService.UpdateListingAsync(listing);
        await _logService.LogAsync(account, WalmartLogType.PriceQuantity, WalmartLogLevel.Warning,
            $"Listing not found: {listing.Sku}", details, productId: listing.ProductId, sku: listing.Sku);
    }

    /// <summary>
    ///     Syncs price & quantity to Walmart for all accounts with upload enabled.
    ///     Skips if another sync is already running, unless asked to wait for it.
    /// </summary>
    public virtual async Task<WalmartRunResult> SyncPriceQuantityAsync(int? accountId = null,
        bool waitForRun = false)
    {
        var result = new WalmartRunResult();

        // Scheduled runs wait zero time and return a busy result if the lock is held; with
        // waitForRun they wait up to ManualRunWait. The finally block that releases the lock is
        // reached only after a successful acquire.
        var acquired = await _priceQuantityLock.WaitAsync(waitForRun ? WalmartDefaults.ManualRunWait : TimeSpan.Zero);
        if (!acquired)
        {
            result.IsBusy = true;
            return result;
        }

        try
        {
            // The license is checked inside the lock here, so a scheduled run holds it while
            // checking.
            var missingLicenseMessage = await CheckLicenseAsync();
            if (!string.IsNullOrEmpty(missingLicenseMessage))
            {
                result.Errors.Add(missingLicenseMessage);
                return result;
            }

            var settings = await LoadSettingsAsync();

            // Accounts are filtered to those uploading prices or quantities, and accountId is
            // passed on to narrow the selection.
            var accounts = await GetActiveAccountsAsync(accountId,
                account => account.UploadPrices || account.UploadQuantities);

            foreach (var account in accounts)
            {
                try
                {
                    // Passing null listings makes the run page through the account's own listings.
                    // The number of updates is capped at PriceQuantityPerRun, raised to at least
                    // 1, so a setting of 0 still allows one. With force false, only changed values
                    // are sent.
                    await RunPriceQuantityAsync(account, null,
                        Math.Max(1, settings.PriceQuantityPerRun), false, result);
                }
                catch (Exception exc)
                {
                    // An exception for one account is recorded and logged, and the loop moves on
                    // to the next account.
                    result.Errors.Add($"{account.Name}: {exc.Message}");
                    await _logService.LogAsync(account, WalmartLogType.PriceQuantity, WalmartLogLevel.Error,
                        $"Price & quantity sync failed for {account.Name}: {exc.Message}", exc.ToString());
                }
            }
        }
        finally
        {
            _priceQuantityLock.Release();
        }

        return result;
    }

    /// <summary>
    ///     Pushes the selected product listings to Walmart right away, bypassing the schedule and the
    ///     per-run limit. Waits for an already-running sync to finish so the admin gets an answer.
    /// </summary>
    public virtual async Task<WalmartRunResult> SyncPriceQuantityNowAsync(IList<int> listingIds)
    {
        var result = new WalmartRunResult();

        // The license is checked before the lock here, so an unlicensed request returns without
        // waiting.
        var missingLicenseMessage = await CheckLicenseAsync();
        if (!string.IsNullOrEmpty(missingLicenseMessage))
        {
            result.Errors.Add(missingLicenseMessage);
            return result;
        }

        var requested = await _listingService.GetListingsByIdsAsync(listingIds);

        // Keeps listings that are Submitted, Published or NotPublished and that either have a Wpid
        // or no FeedId, capped at MaxRowsPerAdminRequest.
        var listings = requested
            .Where(listing => listing.Status is WalmartListingStatus.Submitted
                or WalmartListingStatus.Published or WalmartListingStatus.NotPublished
                && (!string.IsNullOrEmpty(listing.Wpid) || string.IsNullOrEmpty(listing.FeedId)))
            .Take(WalmartDefaults.MaxRowsPerAdminRequest).ToList();

        // Skipped counts every requested id that will not be sent, whether missing, filtered out
        // or over the cap; for example, 10 ids with 7 eligible listings gives 3.
        result.Skipped = listingIds.Count - listings.Count;

        var acquired = await _priceQuantityLock.WaitAsync(WalmartDefaults.ManualRunWait);
        if (!acquired)
        {
            result.IsBusy = true;
            return result;
        }

        try
        {
            // Each account's listings run as one pass with maxUpdates equal to their count and
            // force true, so values go out even when unchanged. Accounts with both uploads off get
            // an error entry instead.
            foreach (var (account, accountListings) in await GroupByAccountAsync(listings))
                if (account.UploadPrices || account.UploadQuantities)
                    await RunPriceQuantityAsync(account, accountListings,
                        accountListings.Count, true, result);
                else
                    result.Errors.Add($"{account.Name}: enable Upload prices and/or Upload quantities first.");
        }
        finally
        {
            _priceQuantityLock.Release();
        }

        return result;
    }

    #endregion

    #region Tracking

    /// <summary>
    ///     Resolves the carrier from the account's carrier mapping by the order's shipping method / provider,
    ///     falling back to the account default carrier.
    /// </summary>
    public static string ResolveCarrier(WalmartAccount account, Order order)
    {
        // Each non-empty line of CarrierMapping is read as key=value; lines without "=", or
        // starting with it, are dropped. The first mapping whose key appears, ignoring case, in
        // the shipping rate method system name or the shipping method name wins. Example:
        // "UPS=UPS" matches method "UPS Ground" and returns "UPS". With no match, the default
        // tuple's null value falls through to the account's trimmed default carrier, or
        // WalmartDefaults.DefaultCarrier if that is blank.
        return (account.CarrierMapping ?? string.Empty).Split(WalmartDefaults.LineSeparators,
                   StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(line =>
                   {
                       var separator = line.IndexOf('=');
                       return separator <= 0
                           ? (null, null)
                           : (line.Substring(0, separator).Trim(), line.Substring(separator + 1).Trim());
                   }).Where(line => !string.IsNullOrEmpty(line.Item1) && !string.IsNullOrEmpty(line.Item2))
                   .FirstOrDefault(line =>
                       (order.ShippingRateComputationMethodSystemName ?? string.Empty)
                       .Contains(line.Item1, StringComparison.InvariantCultureIgnoreCase) ||
                       (order.ShippingMethod ?? string.Empty).Contains(line.Item1,
                           StringComparison.InvariantCultureIgnoreCase))
                   .Item2 ??
               (string.IsNullOrWhiteSpace(account.DefaultCarrier)
                   ? WalmartDefaults.DefaultCarrier
                   : account.DefaultCarrier.Trim());
    }

    /// <summary>
    ///     Resolves a carrier name to the one Walmart expects (case-insensitively).
    /// </summary>
    public static string GetWalmartCarrier(string carrier)
    {
        // Returns the WalmartDefaults.Carriers entry in its own spelling when the trimmed input
        // matches it ignoring case, and null when no entry matches.
        return WalmartDefaults.Carriers.FirstOrDefault(item =>
            string.Equals(item, carrier?.Trim(), StringComparison.InvariantCultureIgnoreCase));
    }

    protected virtual async Task FailTrackingAsync(WalmartOrder record, string error)
    {
        var settings = await LoadSettingsAsync();
        // Each call counts one failed attempt and stores the error cut to 4000 characters.
        record.TrackingAttempts++;
        record.LastError = CommonHelper.EnsureMaximumLength(error, 4000);

        // MaxAttempts below 1 counts as 1. With MaxAttempts 5, attempts one to four leave the
        // record Failed, with the next try after GetRetryDelay(attempts). The fifth attempt
        // abandons it, clears the next attempt time and adds an order note.
        if (record.TrackingAttempts >= Math.Max(1, settings.MaxAttempts))
        {
            record.TrackingStatus = WalmartTrackingStatus.Abandoned;
            record.NextTrackingAttemptOnUtc = null;
            await AddOrderNoteAsync(record.OrderId,
                $"Walmart tracking sync was abandoned after {record.TrackingAttempts} attempts: {error}");
        }
        else
        {
            record.TrackingStatus = WalmartTrackingStatus.Failed;
            record.NextTrackingAttemptOnUtc =
                DateTime.UtcNow.Add(GetRetryDelay(record.TrackingAttempts));
        }

        await _walmartOrderService.UpdateAsync(record);
    }

    #endregion
}
