using MelveVo.Plugin.Marketplace.Walmart.Api;
using MelveVo.Plugin.Marketplace.Walmart.Domain;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Directory;
using Nop.Data;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Marketplace.Walmart.Services;

/// <summary>
/// Central service for the sync run.
/// A failure on a single listing is logged and the run moves on to the next listing — it does not stop the whole run.
/// </summary>
public partial class WalmartManager
{
    /// <summary>
    /// Processes one batch of listings: prepares an item per listing, submits them as feeds, stamps the
    /// per-listing outcome and logs the run result.
    /// </summary>
    /// <param name="account">The active Walmart account the listings belong to.</param>
    /// <param name="listings">The listings to submit this run.</param>
    /// <param name="result">The run result that this method fills in.</param>
    protected virtual async Task ProcessBatchAsync(WalmartAccount account, IList<WalmartListing> listings, WalmartRunResult result)
    {
        if (!listings.Any())
            return;

        //preload the products and the combinations in a single query instead of one per listing
        var products = await _productService.GetProductsByIdsAsync(listings.Select(listing => listing.ProductId).Distinct().ToArray());
        var productById = products.ToDictionary(product => product.Id);

        var combinationIds = listings.Where(listing => listing.CombinationId > 0).Select(listing => listing.CombinationId).Distinct().ToArray();
        var combinationById = combinationIds.Any()
            ? (await _productAttributeCombinationRepository.Table.Where(combination => combinationIds.Contains(combination.Id)).ToListAsync()).ToDictionary(combination => combination.Id)
            : new Dictionary<int, ProductAttributeCombination>();

        var priceCurrency = await _listingBuilder.GetPriceCurrencyAsync();
        var maxItemsPerRun = WalmartDefaults.MaxItemsPerFeed * WalmartDefaults.MaxFeedsPerRun;

        var prepared = new List<(WalmartListing Listing, MpItem Item, decimal Price)>();

        foreach (var listing in listings.OrderBy(listing => listing.Id))
        {
            if (prepared.Count >= maxItemsPerRun)
            {
                result.Skipped++;
                continue;
            }

            result.Processed++;

            try
            {
                var (item, price, include) = await CalculateListingDataAsync(account, listing, productById.GetValueOrDefault(listing.ProductId), combinationById.GetValueOrDefault(listing.CombinationId), priceCurrency);
                if (include == true)
                    prepared.Add((listing, item, price));
                else if (include == false)
                    result.Failed++;
                else
                    result.Skipped++;
            }
            catch (Exception exception)
            {
                result.Failed++;
                await FailListingAsync(account, listing, exception.Message, null, exception.ToString());
            }
        }

        foreach (var batch in prepared.Chunk(WalmartDefaults.MaxItemsPerFeed))
        {
            var feed = WalmartListingBuilder.BuildFeed(batch.Select(item => item.Item));
            var response = await _walmartHttpClient.SubmitItemFeedAsync(account, feed);

            if (!response.IsSuccess || string.IsNullOrWhiteSpace(response.Data?.FeedId))
            {
                var message = response.IsSuccess ? "Walmart did not return a feed id." : response.Error;
                foreach (var item in batch)
                    await FailListingAsync(account, item.Listing, "Walmart feed submission failed: " + message, null, null);

                result.Failed += batch.Length;
                await _logService.LogAsync(account, WalmartLogType.ItemFeed, WalmartLogLevel.Warning, $"Feed submission failed for {batch.Length} item(s): {message}",
                    response.FormatDetails(), 0, 0,
                    string.Join(", ", batch.Select(item => item.Listing.Sku).Take(5)));
                continue;
            }

            var feedId = response.Data.FeedId.Trim();
            var submittedOnUtc = DateTime.UtcNow;

            foreach (var item in batch)
            {
                var (listing, _, price) = item;

                listing.Status = WalmartListingStatus.Submitted;
                listing.FeedId = CommonHelper.EnsureMaximumLength(feedId, 100);
                listing.LastPrice = price;
                listing.SubmittedOnUtc = submittedOnUtc;
                listing.Attempts = 0;
                listing.NextAttemptOnUtc = null;
                listing.LastError = null;
                listing.LastReasons = null;

                await _listingService.UpdateListingAsync(listing);
            }

            result.Succeeded += batch.Length;
            await _logService.LogAsync(account, WalmartLogType.ItemFeed, WalmartLogLevel.Information, $"Feed {feedId} submitted with {batch.Length} item(s)",
                response.FormatDetails(), 0, 0, feedId);
        }
    }
}
