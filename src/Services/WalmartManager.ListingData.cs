/*
 * Builds the Walmart feed item and price for one listing, or settles the listing when it cannot be
 * sent. Eligibility, GTIN and price problems lead to a skip, a failure, or keeping an already
 * published listing. A failed catalog search or price calculation returns (null, 0, false). A skip
 * or an update-only outcome returns default, whose Include is null. Only a full success returns
 * (item, price, true).
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MelveVo.Plugin.Marketplace.Walmart.Api;
using MelveVo.Plugin.Marketplace.Walmart.Domain;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Directory;

namespace MelveVo.Plugin.Marketplace.Walmart.Services;

public partial class WalmartManager
{
    #region Publish

    public async Task<(MpItem Item, decimal Price, bool? Include)> CalculateListingDataAsync(
        WalmartAccount account, WalmartListing listing, Product product, ProductAttributeCombination combination, Currency usdCurrency)
    {
        //already terminal
        if (IsSkippedProductMarker(listing))
        {
            // A listing already marked as a skipped product is skipped again with its stored
            // error, or with an empty text when it has none.
            await SkipListingAsync(account, listing, listing.LastError ?? string.Empty);
            return default;
        }

        var ineligibilityReason = await GetIneligibilityReasonAsync(account, product);
        // A listing for a combination whose combination could not be loaded is ineligible, even
        // when the product itself passes.
        if (string.IsNullOrEmpty(ineligibilityReason) && listing.CombinationId > 0 && combination == null)
            ineligibilityReason = await _localizationService.GetResourceAsync(WalmartDefaults.Locales.ListingProductCombinationNotFound);
        if (!string.IsNullOrEmpty(ineligibilityReason))
        {
            //already on Walmart, update only
            if (!string.IsNullOrEmpty(listing.Wpid))
            {
                // A listing that already has a Wpid is not skipped. It is kept as Submitted with
                // no retry time, and the reason is stored, cut to 4000 characters.
                listing.Status = WalmartListingStatus.Submitted;
                listing.NextAttemptOnUtc = null;
                listing.LastError = CommonHelper.EnsureMaximumLength(ineligibilityReason, 4000);
                await _listingService.UpdateListingAsync(listing);
                return default;
            }

            await SkipListingAsync(account, listing, ineligibilityReason);
            return default;
        }

        var gtin = _listingBuilder.GetGtin(product, combination);
        if (string.IsNullOrEmpty(gtin))
        {
            await SkipListingAsync(account, listing, await _localizationService.GetResourceAsync(WalmartDefaults.Locales.ListingMissingGtin));
            return default;
        }

        // The listing's GTIN is overwritten only before it has a Wpid; after that the stored GTIN
        // is kept.
        if (string.IsNullOrEmpty(listing.Wpid))
            listing.Gtin = gtin;

        if (string.IsNullOrEmpty(listing.Wpid))
        {
            // New listings may only attach to an item that already exists in the Walmart catalog
            // under this GTIN; only the first returned item is looked at.
            var catalogResponse = await _walmartHttpClient.SearchCatalogByGtinAsync(account, listing.Gtin);
            if (!catalogResponse.IsSuccess)
            {
                await FailListingAsync(account, listing,
                    $"{await _localizationService.GetResourceAsync(WalmartDefaults.Locales.ListingFindCatalogFailed)}{catalogResponse.Error}",
                    null, catalogResponse.FormatDetails());
                // A failed search returns Include false, unlike the skip paths, which return null.
                return (null, 0m, false);
            }

            var existing = catalogResponse.Data?.Items?.FirstOrDefault();
            if (existing == null)
            {
                await SkipListingAsync(account, listing,
                    $"{await _localizationService.GetResourceAsync(WalmartDefaults.Locales.ListingGtinNotOnMarketplace)}{listing.Gtin}{await _localizationService.GetResourceAsync(WalmartDefaults.Locales.ListingGtinMustExistOnMarketplace)}",
                    details: catalogResponse.FormatDetails());
                return default;
            }

            // The existing item must come from the item feed type. A full item feed gets its own
            // message; any other feed type is named in the message.
            if (!string.Equals(existing.FeedType, WalmartDefaults.ItemFeedType, StringComparison.InvariantCultureIgnoreCase))
            {
                var reason = string.Equals(existing.FeedType, WalmartDefaults.FullItemFeedType, StringComparison.InvariantCultureIgnoreCase)
                    ? $"{await _localizationService.GetResourceAsync(WalmartDefaults.Locales.ListingExistingItemApiOwned)}{listing.Gtin}{await _localizationService.GetResourceAsync(WalmartDefaults.Locales.ListingFullReplaceNotAllowed)}"
                    : $"{await _localizationService.GetResourceAsync(WalmartDefaults.Locales.ListingExistingItemApiOwned)}{listing.Gtin}{await _localizationService.GetResourceAsync(WalmartDefaults.Locales.ListingExistingItemFeedType)}{existing.FeedType}{await _localizationService.GetResourceAsync(WalmartDefaults.Locales.ListingFullReplaceNotAllowed)}";
                await SkipListingAsync(account, listing, reason, catalogResponse.FormatDetails());
                return default;
            }

            // The catalog item id is trimmed and cut to 50 characters.
            if (!string.IsNullOrWhiteSpace(existing.ItemId))
                listing.ItemId = CommonHelper.EnsureMaximumLength(existing.ItemId.Trim(), 50);
        }

        var (price, priceError) = await _listingBuilder.GetPriceAsync(account, usdCurrency, product, combination);
        if (!price.HasValue)
        {
            await FailListingAsync(account, listing, $"{await _localizationService.GetResourceAsync(WalmartDefaults.Locales.ListingPriceError)}{priceError}{await _localizationService.GetResourceAsync(WalmartDefaults.Locales.ListingFailedEndParenthesis)}", null, null);

            return (null, 0m, false);
        }

        var weight = await _listingBuilder.GetShippingWeightAsync(account, product);

        // Only here is the feed item built, from the listing, the resolved price and the shipping
        // weight.
        return (WalmartListingBuilder.BuildFeedItem(listing, price.Value, weight), price.Value, true);
    }

    #endregion
}
