using System.Net;
using MelveVo.Plugin.Marketplace.Walmart.Api;
using MelveVo.Plugin.Marketplace.Walmart.Domain;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Services.Directory;
using Nop.Services.Logging;
using Nop.Services.Orders;

namespace MelveVo.Plugin.Marketplace.Walmart.Services;

/// <summary>
/// Walmart Manager - partial class (remote synchronization)
/// </summary>
public partial class WalmartManager
{
    /// <summary>
    /// Poll a feed, match its items to listings by SKU, stamp the WPID on accepted ones and
    /// record the reasons of rejected ones. Returns an error message if the status could not be
    /// fetched (retried on a later pass), null otherwise.
    /// A feed keeps its listings queued until every item reached a terminal ingestion status, so a
    /// listing left waiting can never be orphaned.
    /// </summary>
    /// <param name="account">Walmart account</param>
    /// <param name="feedId">Feed identifier</param>
    /// <returns>A task that contains the error message, if any</returns>
    protected virtual async Task<string?> PollFeedAsync(WalmartAccount account, string feedId)
    {
        //find the listings queued under this feed, so the response can be reconciled with them
        var listings = await _listingService.GetListingsByFeedIdAsync(account.Id, feedId);
        if (!listings.Any())
            return null;

        var response = await _walmartHttpClient.GetFeedStatusAsync(account, feedId);

        //draft and expired feeds - the data is unretrievable and can never arrive
        if (response.StatusCode == (int)HttpStatusCode.NotFound)
        {
            foreach (var listing in listings)
                await FailListingAsync(account, listing, "The feed does not exist anymore.", null, null, false);

            await _logService.LogAsync(account, WalmartLogType.Item, WalmartLogLevel.Error,
                $"Feed {feedId} does not exist anymore, {listings.Count} waiting listing(s) were marked as failed.", response.FormatDetails(), 0, 0, feedId);

            return null;
        }

        if (!response.IsSuccess || response.Data == null)
        {
            await _logService.LogAsync(account, WalmartLogType.Item, WalmartLogLevel.Error, $"Checking feed {feedId} failed: {response.Error}", response.FormatDetails(), 0, 0, feedId);
            return response.Error ?? "Checking the feed status failed";
        }

        var data = response.Data;
        var utcNow = DateTime.UtcNow;
        var feedStatus = data.FeedStatus?.Trim() ?? string.Empty;
        var feedError = FormatFirstIngestionError(data.IngestionErrors);

        //the errors are reported on the feed itself - log them once, whatever happens to the listings
        if (!string.IsNullOrEmpty(feedError))
        {
            await _logService.LogAsync(account, WalmartLogType.Item, WalmartLogLevel.Error,
                $"Feed {feedId} {feedStatus}: {feedError}", response.FormatDetails(), 0, 0, feedId);
        }

        var received = feedStatus.Equals(WalmartDefaults.FeedStatusReceived, StringComparison.InvariantCultureIgnoreCase);
        var inProgress = feedStatus.Equals(WalmartDefaults.FeedStatusInProgress, StringComparison.InvariantCultureIgnoreCase);

        //the feed is still with Walmart - a listing that keeps waiting past the deadline was queued
        //against a stuck feed that will never report in
        if (received || inProgress)
        {
            foreach (var listing in listings.Where(listing =>
                listing.SubmittedOnUtc.HasValue && listing.SubmittedOnUtc.Value < utcNow.Add(-WalmartDefaults.FeedProcessingTimeout)))
            {
                await FailListingAsync(account, listing,
                    $"Walmart did not finish processing feed {feedId} in time.",
                    null, response.FormatDetails(), true);
            }

            return null;
        }

        //the per-item results ride in the response
        var details = (data.ItemDetails?.ItemIngestionStatus ?? new List<ItemIngestionStatus>())
            .Where(item => !string.IsNullOrWhiteSpace(item.Sku))
            .GroupBy(item => item.Sku.Trim(), StringComparer.InvariantCultureIgnoreCase)
            .ToDictionary(group => group.Key, group => group.First(), StringComparer.InvariantCultureIgnoreCase);

        var created = 0;
        var failed = 0;
        var waiting = 0;

        foreach (var listing in listings)
        {
            //the SKU is missing from the response - Walmart could not map the row back onto an
            //item (malformed row, key conflict), so the tag could never be cleared by matching
            if (!details.TryGetValue(listing.Sku.Trim(), out var item))
            {
                failed++;
                await FailListingAsync(account, listing,
                    $"Walmart returned no status for the item in feed {feedId}" +
                    (string.IsNullOrEmpty(feedError) ? string.Empty : $". Feed error: {feedError}"),
                    null, null, false);

                continue;
            }

            var ingestionStatus = item.IngestionStatus?.Trim() ?? string.Empty;

            if (ingestionStatus.Equals(WalmartDefaults.IngestionStatusSuccess, StringComparison.InvariantCultureIgnoreCase))
            {
                created++;

                //publishing is tracked on the next discovery pass - here only the identifiers are needed
                listing.Wpid = string.IsNullOrWhiteSpace(item.Wpid) ? listing.Wpid : CommonHelper.EnsureMaximumLength(item.Wpid.Trim(), 50);
                listing.ItemId = string.IsNullOrWhiteSpace(item.ItemId) ? listing.ItemId : CommonHelper.EnsureMaximumLength(item.ItemId.Trim(), 50);

                //the validation result is no longer needed once the item exists
                listing.FeedId = null;
                listing.LastError = null;
                listing.LastReasons = null;

                await _listingService.UpdateListingAsync(listing);
            }
            else if (ingestionStatus.Equals(WalmartDefaults.IngestionStatusInProgress, StringComparison.InvariantCultureIgnoreCase))
            {
                //the feed is finalized but the item went back into processing - the listing stays queued
                waiting++;
                listing.LastError = CommonHelper.EnsureMaximumLength(item.PendingStatusDescription, 4000);

                await _listingService.UpdateListingAsync(listing);
            }
            else
            {
                failed++;

                var error = FormatFirstIngestionError(item.IngestionErrors) ?? $"Walmart rejected the item with status {ingestionStatus}";
                await FailListingAsync(account, listing, error, SerializeReasons(item.IngestionErrors?.IngestionError), null, true);
            }
        }

        await _logService.LogAsync(account, WalmartLogType.Item, failed > 0 ? WalmartLogLevel.Warning : WalmartLogLevel.Information,
            $"Feed {feedId} {feedStatus}: {created} created, {failed} failed, {waiting} waiting.",
            response.FormatDetails(), 0, 0, feedId);

        return null;
    }

    /// <summary>
    /// Checks the status of the Walmart item behind the listings still waiting for a feed
    /// </summary>
    /// <param name="account">Walmart account</param>
    /// <returns>A task that contains the status checking result</returns>
    protected virtual async Task PollFeedsAsync(WalmartAccount account)
    {
        //bounding the polled feeds per pass keeps the pass short, the remainder is matched on the next one
        foreach (var feedId in await _listingService.GetSubmittedFeedIdsAsync(account.Id, WalmartDefaults.MaxFeedPollsPerRun))
        {
            try
            {
                await PollFeedAsync(account, feedId);
            }
            catch (Exception exception)
            {
                await _logService.LogAsync(account, WalmartLogType.Item, WalmartLogLevel.Error, $"Polling feed {feedId} failed: {exception.Message}", exception.ToString(), 0, 0, feedId);
            }
        }
    }

    /// <summary>
    /// Applies the live status of a Walmart item to a listing: stamps the WPID, maps the
    /// publishing lifecycle onto the listing status and records the rejection reasons.
    /// </summary>
    protected static void ApplyItemStatus(WalmartListing listing, ItemResponse item)
    {
        listing.Wpid = string.IsNullOrWhiteSpace(item.Wpid) ? listing.Wpid : CommonHelper.EnsureMaximumLength(item.Wpid.Trim(), 50);
        listing.Gtin = WalmartListingBuilder.NormalizeGtin(item.Gtin) ?? WalmartListingBuilder.NormalizeGtin(item.Upc) ?? listing.Gtin;
        listing.PublishedStatus = CommonHelper.EnsureMaximumLength(item.PublishedStatus?.Trim(), 30);
        listing.LifecycleStatus = CommonHelper.EnsureMaximumLength(item.LifecycleStatus?.Trim(), 20);
        listing.LastStatusCheckUtc = DateTime.UtcNow;

        var reasons = item.UnpublishedReasons?.Reason?.Where(reason => !string.IsNullOrWhiteSpace(reason)).ToList() ?? new List<string>();

        //retired lifecycle statuses mean the item is not for sale anymore
        if (WalmartDefaults.RetiredLifecycleStatuses.Contains(listing.LifecycleStatus, StringComparer.InvariantCultureIgnoreCase))
        {
            listing.Status = WalmartListingStatus.Removed;
            listing.LastError = $"The item is {listing.LifecycleStatus}.";
            listing.LastReasons = null;
        }
        else if (string.Equals(listing.PublishedStatus, WalmartDefaults.PublishedStatusPublished, StringComparison.InvariantCultureIgnoreCase))
        {
            listing.Status = WalmartListingStatus.Published;
            listing.LastError = null;
            listing.LastReasons = null;
        }
        else
        {
            listing.Status = WalmartListingStatus.NotPublished;
            listing.LastError = CommonHelper.EnsureMaximumLength(reasons.FirstOrDefault() ?? $"The item is {listing.PublishedStatus}", 4000);
            listing.LastReasons = reasons.Any() ? SerializeReasons(reasons) : null;
        }

        listing.Attempts = 0;
        listing.NextAttemptOnUtc = null;
        listing.FeedId = null;
    }

    /// <summary>
    /// Reads the current offer, price and publishing state of a listing from the Walmart API.
    /// Returns an error message if the item could no longer be found.
    /// </summary>
    /// <param name="account">Walmart account</param>
    /// <param name="listing">Listing</param>
    /// <returns>A task that contains the error message, if any</returns>
    protected virtual async Task<string?> RefreshListingAsync(WalmartAccount account, WalmartListing listing)
    {
        var response = await _walmartHttpClient.GetItemStatusAsync(account, listing.Sku);
        if (response.StatusCode == (int)HttpStatusCode.NotFound)
        {
            listing.Status = WalmartListingStatus.Removed;
            listing.LastError = "The item was not found on Walmart anymore.";
            listing.LastReasons = null;

            await _listingService.UpdateListingAsync(listing);

            return listing.LastError;
        }

        if (!response.IsSuccess || response.Data == null)
        {
            listing.LastError = CommonHelper.EnsureMaximumLength(response.Error, 4000);
            await _listingService.UpdateListingAsync(listing);

            return response.Error;
        }

        ApplyItemStatus(listing, response.Data);
        await _listingService.UpdateListingAsync(listing);

        return null;
    }

    /// <summary>
    /// Remove a listing from the Walmart catalog.
    /// The Seller Item API has no delete for sellers - the item is retired,
    /// which takes it off the marketplace without losing its catalog history.
    /// </summary>
    /// <param name="account">Walmart account</param>
    /// <param name="listing">Listing</param>
    /// <returns>A task that contains the error message, if any</returns>
    protected virtual async Task<string?> RemoveListingAsync(WalmartAccount account, WalmartListing listing)
    {
        var response = await _walmartHttpClient.RetireItemAsync(account, listing.Sku);
        if (!response.IsSuccess && response.StatusCode != (int)HttpStatusCode.NotFound)
        {
            //kept on the listing so the error stays visible in the listing grid
            listing.LastError = CommonHelper.EnsureMaximumLength(response.Error, 4000);
            await _listingService.UpdateListingAsync(listing);

            await _logService.LogAsync(account, WalmartLogType.Item, WalmartLogLevel.Error, $"Item {listing.Sku} could not be retired: {response.Error}", response.FormatDetails(), 0, listing.ProductId, listing.Sku);

            return response.Error;
        }

        listing.Status = WalmartListingStatus.Removed;
        listing.FeedId = null;
        listing.LastPrice = null;
        listing.LastQuantity = null;
        listing.LastError = null;
        listing.LastReasons = null;
        listing.Attempts = 0;
        listing.NextAttemptOnUtc = null;

        await _listingService.UpdateListingAsync(listing);

        await _logService.LogAsync(account, WalmartLogType.Item, WalmartLogLevel.Success, $"Item {listing.Sku} retired from Walmart." + (string.IsNullOrWhiteSpace(response.Data?.Message) ? string.Empty : $" Response: {response.Data.Message}"), response.FormatDetails(), 0, listing.ProductId, listing.Sku);

        return null;
    }

    /// <summary>
    /// Group the listings by the active account they are linked to, skipping the stale listings
    /// left behind by account deletion.
    /// </summary>
    /// <param name="listings">Listings</param>
    /// <returns>A task that contains the listings grouped by their account</returns>
    protected virtual async Task<IList<(WalmartAccount Account, IList<WalmartListing> Listings)>> GroupByAccountAsync(IList<WalmartListing> listings)
    {
        var groups = new List<(WalmartAccount account, IList<WalmartListing> listings)>();
        var accounts = (await GetActiveAccountsAsync()).ToDictionary(account => account.Id);

        foreach (var group in listings.GroupBy(listing => listing.AccountId))
            if (accounts.TryGetValue(group.Key, out var account))
                groups.Add((account, group.ToList()));

        return groups;
    }

    /// <summary>
    /// Find the product - or product / attribute combination - a Walmart offer is linked with,
    /// whether through its identifier or its SKU.
    /// </summary>
    /// <param name="account">Walmart account</param>
    /// <param name="sku">Walmart SKU</param>
    /// <param name="gtin">Walmart GTIN</param>
    /// <returns>A task that contains the product / attribute combination</returns>
    protected virtual async Task<(Product product, ProductAttributeCombination combination)> FindProductOfItemAsync(WalmartAccount account, string sku, string? gtin)
    {
        var candidates = new List<string> { sku };

        foreach (var value in new[] { gtin, sku })
        {
            var normalized = WalmartListingBuilder.NormalizeGtin(value);
            if (normalized != null)
                candidates.Add(normalized);
        }

        foreach (var candidate in candidates.Distinct())
        {
            var match = await FindProductByKeyAsync(account, candidate);
            if (match.product != null)
                return match;
        }

        return (null, null);
    }
}
