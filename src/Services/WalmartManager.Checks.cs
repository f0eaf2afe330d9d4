/*
 * Checks one listing against Walmart's item lookup and saves what it finds. The response falls
 * into one of three cases: the item is absent (a 404, or a successful response with no items), the
 * request failed, or the item was found. An absent item is left as it is while a Submitted listing
 * is still inside the creation window. Otherwise it is marked Removed and a warning is logged. A
 * found item is mapped by ApplyItemStatus, and a log entry is written only when its status or
 * error changed.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

using MelveVo.Plugin.Marketplace.Walmart.Api;
using MelveVo.Plugin.Marketplace.Walmart.Domain;

namespace MelveVo.Plugin.Marketplace.Walmart.Services;

public partial class WalmartManager
{
    #region Check Operations

    /// <summary>
    /// Checks the status of a listing on Walmart.
    /// Queries Walmart for the item's status, maps it to an internal status type and updates the listing record.
    /// </summary>
    /// <param name="listing">Listing to check</param>
    /// <param name="account">Walmart account</param>
    /// <returns>Error message or null on success</returns>
    public async Task<string> CheckItemAsync(WalmartListing listing, WalmartAccount account)
    {
        var response = await _walmartHttpClient.GetItemAsync(account, listing.Sku);

        var checkedOn = DateTime.UtcNow;

        // Prefers the item whose SKU matches exactly and falls back to the first returned item. It
        // stays null when the request failed.
        var foundItem = response.IsSuccess
            ? response.Data?.Items?.FirstOrDefault(x => x.Sku == listing.Sku) ?? response.Data?.Items?.FirstOrDefault()
            : null;

        // On 404 the feed may still be processing, consider it out of sync if enough time has passed
        if (response.StatusCode == (int)HttpStatusCode.NotFound || (response.IsSuccess && foundItem is null))
        {
            listing.LastStatusCheckUtc = checkedOn;

            // A listing submitted more recently than ItemCreationTime before now keeps its
            // Submitted status, and only its check time is saved.
            if (listing.Status == WalmartListingStatus.Submitted && listing.SubmittedOnUtc > checkedOn.Add(-WalmartDefaults.ItemCreationTime))
            {
                await _listingService.UpdateListingAsync(listing);
                return null;
            }

            // Clears the last price, quantity and error so that a removed listing carries no stale
            // values.
            listing.Status = WalmartListingStatus.Removed;
            listing.LastError = "";
            listing.LastPrice = null;
            listing.LastQuantity = null;
            await _listingService.UpdateListingAsync(listing);

            await _logService.LogAsync(account, WalmartLogType.Item, WalmartLogLevel.Warning,
                $"Item {listing.Sku} not found on Walmart", response.FormatDetails(), 0, listing.ProductId, listing.Sku);

            return null;
        }

        if (!response.IsSuccess)
        {
            await _logService.LogAsync(account, WalmartLogType.Item, WalmartLogLevel.Error,
                $"Item {listing.Sku} check failed: {response.Error}", response.FormatDetails(), 0, listing.ProductId, listing.Sku);

            // Falls back to a generic message, so a failed request never returns null.
            return response.Error ?? "Item check failed";
        }

        // Captured before ApplyItemStatus changes the listing, so the change can be detected
        // afterwards.
        var previousStatus = listing.Status;
        var previousError = listing.LastError;

        ApplyItemStatus(listing, foundItem);
        await _listingService.UpdateListingAsync(listing);

        // A change from a null error to an empty one also counts, because string.Equals treats
        // them as different.
        if (previousStatus != listing.Status || !string.Equals(previousError, listing.LastError, StringComparison.InvariantCulture))
        {
            var logLevel = listing.Status == WalmartListingStatus.Published ? WalmartLogLevel.Information : WalmartLogLevel.Warning;
            var wpidSuffix = string.IsNullOrEmpty(listing.Wpid) ? string.Empty : $" (WPID {listing.Wpid})";

            await _logService.LogAsync(account, WalmartLogType.Item, logLevel,
                $"Item {listing.Sku}: status {listing.Status}, published {listing.PublishedStatus}, lifecycle {listing.LifecycleStatus}{wpidSuffix}" +
                (string.IsNullOrEmpty(listing.LastError) ? string.Empty : $". {listing.LastError}"),
                response.FormatDetails(), 0, listing.ProductId, listing.Sku);
        }

        return null;
    }
    #endregion
}
