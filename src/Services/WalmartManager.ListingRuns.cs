/*
 * Runs the listing upload cycle and the admin actions on listing rows, plus static helpers that
 * reduce Walmart order lines to quantities and statuses. UploadListingsAsync and
 * UploadListingsNowAsync (also reached through UploadProductNowAsync) share _listingLock, so only
 * one batch upload runs at a time; refresh and removal do not take it. Each admin action loads
 * rows, filters out the ones it must not touch, caps them, groups them by account and tallies
 * counts into a WalmartRunResult. GetLineState, GetOpenQuantity and ComputeWalmartStatus turn
 * Walmart's per-line status quantities into the totals and order status that order import stores.
 */
using MelveVo.Plugin.Marketplace.Walmart.Api;
using MelveVo.Plugin.Marketplace.Walmart.Domain;

namespace MelveVo.Plugin.Marketplace.Walmart.Services;

public partial class WalmartManager
{
    /// <summary>
    /// A scheduled call waits zero time for the lock and reports IsBusy at once if another run
    /// holds it; with waitForRun it waits up to the manual-run limit. Per account the order is:
    /// poll feeds already sent, enqueue automatic products, upload due rows, then recheck rows due
    /// for a status refresh.
    /// </summary>
    public virtual async Task<WalmartRunResult> UploadListingsAsync(int? accountId = null, bool waitForRun = false)
    {
        var result = new WalmartRunResult();
        if (!await _listingLock.WaitAsync(waitForRun ? WalmartDefaults.ManualRunWait : TimeSpan.Zero))
        {
            result.IsBusy = true;
            return result;
        }

        try
        {
            // The license is checked inside the lock, and the finally block releases the lock on
            // this early return as well.
            var licenseError = await CheckLicenseAsync();
            if (!string.IsNullOrEmpty(licenseError))
            {
                result.Errors.Add(licenseError);
                return result;
            }

            var settings = await LoadSettingsAsync();
            var accounts = await GetActiveAccountsAsync(accountId, null);
            foreach (var account in accounts)
            {
                // Each account has its own catch, so an exception for one account is recorded in
                // the result and the log, and the loop moves on to the next account.
                try
                {
                    await PollFeedsAsync(account);
                    if (account.ListingMode == ListingMode.Automatic)
                        await EnqueueAutomaticAsync(account);

                    // At least one row is taken per run, even when the setting is zero or
                    // negative.
                    var listings = await _listingService.GetListingsToUploadAsync(account.Id, DateTime.UtcNow, Math.Max(1, settings.ListingsPerRun));
                    await ProcessBatchAsync(account, listings, result);

                    // The refresh cutoff is now minus the refresh interval, and the number of rows
                    // is capped at a fixed count per run.
                    var listingsToRefresh = await _listingService.GetListingsToRefreshAsync(account.Id, DateTime.UtcNow - WalmartDefaults.StatusRefreshInterval, WalmartDefaults.StatusRefreshPerRun);
                    foreach (var listing in listingsToRefresh)
                        await CheckItemAsync(listing, account);
                }
                catch (Exception error)
                {
                    result.Errors.Add($"{account.Name}: {error.Message}");
                    await _logService.LogAsync(account, WalmartLogType.Item, WalmartLogLevel.Error,
                        $"Unable to process Walmart account {account.Name}. {error.Message}", error.ToString());
                }
            }
        }
        finally
        {
            _listingLock.Release();
        }

        return result;
    }

    /// <summary>
    /// Manual enqueue passes requeue true, so found rows return to Pending with attempts reset
    /// unless a feed is in flight. Duplicate ids are removed first, and Queued counts products that
    /// got at least one row.
    /// </summary>
    public virtual async Task<(int Queued, IList<string> Errors)> EnqueueProductsAsync(int accountId, IList<int> productIds)
    {
        var account = await _accountService.GetAccountByIdAsync(accountId);
        // A missing account yields one error and no work.
        if (account is null)
            return (0, new List<string> { "Walmart account is no longer available." });

        var queued = 0;
        var errors = new List<string>();
        var products = await _productService.GetProductsByIdsAsync(productIds.Distinct().ToArray());
        foreach (var product in products)
        {
            var (listings, productErrors) = await EnqueueProductAsync(account, product, requeue: true);
            queued += listings.Any() ? 1 : 0;
            errors.AddRange(productErrors);
        }

        if (errors.Any())
        {
            await _logService.LogAsync(account, WalmartLogType.Item, WalmartLogLevel.Warning,
                $"{errors.Count} selected product(s) could not be queued.", string.Join(Environment.NewLine, errors));
        }

        return (queued, errors);
    }

    /// <summary>
    /// Rows that are Submitted with a feed id are left out as in flight. Skipped starts as
    /// requested ids minus kept rows, so ids not found and duplicate ids count as well. For
    /// example, 5 ids with 4 found and 1 in flight give 3 rows and Skipped 2.
    /// </summary>
    public virtual async Task<WalmartRunResult> UploadListingsNowAsync(IList<int> listingIds)
    {
        var result = new WalmartRunResult();
        var requested = await _listingService.GetListingsByIdsAsync(listingIds);
        var listings = requested
            .Where(listing => listing.Status != WalmartListingStatus.Submitted || string.IsNullOrEmpty(listing.FeedId))
            .ToList();
        result.Skipped = listingIds.Count - listings.Count;

        foreach (var listing in listings)
        {
            // Rows are reset to Pending and saved here, before the row limit, license and lock
            // checks below.
            listing.Status = WalmartListingStatus.Pending;
            listing.Attempts = 0;
            listing.NextAttemptOnUtc = null;
            await _listingService.UpdateListingAsync(listing);
        }

        if (!listings.Any())
            return result;

        // Over the per-request limit no row is uploaded, and every kept row is added to Skipped.
        if (listings.Count > WalmartDefaults.MaxRowsPerAdminRequest)
        {
            result.Skipped += listings.Count;
            return result;
        }

        var licenseError = await CheckLicenseAsync();
        if (!string.IsNullOrEmpty(licenseError))
        {
            result.Errors.Add(licenseError);
            return result;
        }

        // Manual uploads wait up to the manual-run limit for a running batch to finish before
        // reporting IsBusy.
        if (!await _listingLock.WaitAsync(WalmartDefaults.ManualRunWait))
        {
            result.IsBusy = true;
            return result;
        }

        try
        {
            // Rows are grouped by account so each batch is sent under its own account.
            foreach (var (account, accountListings) in await GroupByAccountAsync(listings))
                await ProcessBatchAsync(account, accountListings, result);
        }
        finally
        {
            _listingLock.Release();
        }

        return result;
    }

    /// <summary>
    /// Enqueues the product first so its rows exist and are reset. It then uploads every row of
    /// that product for this account except Removed ones, and appends the enqueue errors to the
    /// upload result.
    /// </summary>
    public virtual async Task<WalmartRunResult> UploadProductNowAsync(int accountId, int productId)
    {
        var (_, errors) = await EnqueueProductsAsync(accountId, new List<int> { productId });
        var listings = (await _listingService.GetListingsByProductAsync(productId, accountId))
            .Where(listing => listing.Status != WalmartListingStatus.Removed)
            .ToList();
        var result = await UploadListingsNowAsync(listings.Select(listing => listing.Id).ToList());
        foreach (var error in errors)
            result.Errors.Add(error);

        return result;
    }

    public virtual async Task<WalmartRunResult> RefreshListingsNowAsync(IList<int> listingIds)
    {
        var result = new WalmartRunResult();
        var licenseError = await CheckLicenseAsync();
        if (!string.IsNullOrEmpty(licenseError))
        {
            result.Errors.Add(licenseError);
            return result;
        }

        var requested = await _listingService.GetListingsByIdsAsync(listingIds);
        // Only rows with a feed in flight or already on Walmart can be refreshed. At most the
        // per-request limit is taken, and the rest counts as skipped.
        var listings = requested
            .Where(listing => !string.IsNullOrEmpty(listing.FeedId) || IsOnWalmart(listing))
            .Take(WalmartDefaults.MaxRowsPerAdminRequest)
            .ToList();
        result.Skipped = listingIds.Count - listings.Count;

        foreach (var (account, accountListings) in await GroupByAccountAsync(listings))
        {
            // Each distinct feed is polled once and its result is applied to every row sharing it.
            // A feed holding 3 selected rows adds 3 to Processed and 3 to either Succeeded or
            // Failed.
            foreach (var feedId in accountListings.Where(listing => !string.IsNullOrEmpty(listing.FeedId)).Select(listing => listing.FeedId).Distinct())
            {
                var feedListingCount = accountListings.Count(listing => listing.FeedId == feedId);
                result.Processed += feedListingCount;
                var error = await PollFeedAsync(account, feedId);
                if (string.IsNullOrEmpty(error))
                    result.Succeeded += feedListingCount;
                else
                    result.Failed += feedListingCount;
            }

            // Rows without a feed are checked one by one through CheckItemAsync.
            foreach (var listing in accountListings.Where(listing => string.IsNullOrEmpty(listing.FeedId)))
            {
                result.Processed++;
                var error = await CheckItemAsync(listing, account);
                if (string.IsNullOrEmpty(error))
                    result.Succeeded++;
                else
                    result.Failed++;
            }
        }

        return result;
    }

    public virtual async Task<WalmartRunResult> RemoveListingsAsync(IList<int> listingIds)
    {
        var result = new WalmartRunResult();
        var licenseError = await CheckLicenseAsync();
        if (!string.IsNullOrEmpty(licenseError))
        {
            result.Errors.Add(licenseError);
            return result;
        }

        var requested = await _listingService.GetListingsByIdsAsync(listingIds);
        var listings = requested
            .Where(listing => listing.Status != WalmartListingStatus.Removed)
            .Take(WalmartDefaults.MaxRowsPerAdminRequest)
            .ToList();
        result.Skipped = listingIds.Count - listings.Count;

        // Rows already Removed were filtered out above. Rows never on Walmart are marked Removed
        // locally without an API call; the others go through RemoveListingAsync.
        foreach (var (account, accountListings) in await GroupByAccountAsync(listings))
        {
            foreach (var listing in accountListings)
            {
                result.Processed++;

                if (!IsOnWalmart(listing))
                {
                    listing.Status = WalmartListingStatus.Removed;
                    listing.NextAttemptOnUtc = null;
                    await _listingService.UpdateListingAsync(listing);
                    result.Succeeded++;
                    continue;
                }

                var error = await RemoveListingAsync(account, listing);
                if (string.IsNullOrEmpty(error))
                    result.Succeeded++;
                else
                    result.Failed++;
            }
        }

        return result;
    }

    /// <summary>
    /// Any non-blank value other than N, No or False, in any case, counts as intent to cancel. So
    /// 'Y', 'yes' or 'true' give true, while ' no ' gives false after trimming.
    /// </summary>
    protected static bool IsIntentToCancel(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return false;

        value = value.Trim();
        return !value.Equals("N", StringComparison.InvariantCultureIgnoreCase) &&
            !value.Equals("No", StringComparison.InvariantCultureIgnoreCase) &&
            !value.Equals("False", StringComparison.InvariantCultureIgnoreCase);
    }

    protected static WalmartLineState GetLineState(OrderLineDto line)
    {
        // Status entries are grouped case-insensitively by trimmed name and their quantities
        // summed; entries with blank names are dropped.
        var statuses = (line.OrderLineStatuses?.OrderLineStatus ?? new())
            .Where(status => !string.IsNullOrWhiteSpace(status.Status))
            .GroupBy(status => status.Status.Trim(), StringComparer.InvariantCultureIgnoreCase)
            .ToDictionary(group => group.Key, group => group.Sum(status => ApiConverter.ParseQuantity(status.StatusQuantity?.Amount)),
                StringComparer.InvariantCultureIgnoreCase);
        var quantity = ApiConverter.ParseQuantity(line.OrderLineQuantity?.Amount);
        // When the line quantity is missing or not positive, the sum of all status quantities
        // stands in: statuses of 2 and 1 give a quantity of 3.
        if (quantity <= 0)
            quantity = statuses.Values.Sum();

        // Shipped and cancelled are capped at the line quantity, so quantity minus cancelled never
        // goes below zero.
        var shipped = WalmartDefaults.ShippedLineStatuses.Sum(status => statuses.GetValueOrDefault(status));
        var cancelled = statuses.GetValueOrDefault(WalmartDefaults.LineStatusCancelled);
        // The reported status is the one with the largest summed quantity; on a tie, the first in
        // dictionary order wins.
        var status = statuses.OrderByDescending(item => item.Value).Select(item => item.Key).FirstOrDefault();

        return new WalmartLineState(
            line.LineNumber?.Trim() ?? string.Empty,
            quantity,
            Math.Min(shipped, quantity),
            Math.Min(cancelled, quantity),
            IsIntentToCancel(line.IntentToCancel),
            status);
    }

    /// <summary>
    /// Shipped and sent overlap, so only the larger of the two is subtracted. Quantity 5, shipped
    /// 2, sent 3, cancelled 1 gives 5 − 3 − 1 = 1, and the result never drops below zero.
    /// </summary>
    protected static int GetOpenQuantity(WalmartOrderItem item) =>
        Math.Max(0, item.Quantity - Math.Max(item.QuantityShipped, item.QuantitySent) - item.QuantityCancelled);

    /// <summary>
    /// Checks run from most to least final: all lines cancelled, then all active lines shipped
    /// (Delivered only if each active line says delivered), then any shipped, then any cancelled,
    /// and finally Acknowledged versus Created. An empty item list falls through to Created or
    /// Acknowledged.
    /// </summary>
    protected static string ComputeWalmartStatus(WalmartOrder record, IList<WalmartOrderItem> items)
    {
        if (items.Any() && items.All(item => item.QuantityCancelled >= item.Quantity))
            return WalmartDefaults.WalmartStatusCancelled;

        var activeItems = items.Where(item => item.Quantity - item.QuantityCancelled > 0).ToList();
        if (activeItems.Any() && activeItems.All(item => item.QuantityShipped + item.QuantityCancelled >= item.Quantity))
            return activeItems.All(item => string.Equals(item.LineStatus, WalmartDefaults.LineStatusDelivered, StringComparison.InvariantCultureIgnoreCase))
                ? WalmartDefaults.WalmartStatusDelivered
                : WalmartDefaults.WalmartStatusShipped;

        if (items.Any(item => item.QuantityShipped > 0))
            return WalmartDefaults.WalmartStatusPartiallyShipped;
        if (items.Any(item => item.QuantityCancelled > 0))
            return WalmartDefaults.WalmartStatusPartiallyCancelled;
        return record.AcknowledgedOnUtc is null && !items.Any(item => string.Equals(item.LineStatus, WalmartDefaults.LineStatusAcknowledged, StringComparison.InvariantCultureIgnoreCase))
            ? WalmartDefaults.WalmartStatusCreated
            : WalmartDefaults.WalmartStatusAcknowledged;
    }
}
