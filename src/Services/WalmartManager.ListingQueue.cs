/*
 * Turns catalog products into queued Walmart listing rows and moves those rows between queue
 * states. EnqueueProductAsync checks eligibility, GTIN and seller SKU, either for a simple product
 * or for each attribute combination. It hands every usable pair to SaveListingRowAsync, which
 * inserts or updates a row keyed by account, product and combination. EnqueueAutomaticAsync feeds
 * a capped batch of candidate products through that path and marks products that gained no row as
 * skipped. FailListingAsync and SkipListingAsync are the exits when an upload fails or a product
 * is no longer eligible, and both clear the row's feed id.
 */
using MelveVo.Plugin.Marketplace.Walmart.Domain;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Services.Catalog;

namespace MelveVo.Plugin.Marketplace.Walmart.Services
{
    public partial class WalmartManager
    {
        /// <summary>
        /// Saves (or updates) a listing row, refusing a SKU already taken by another product.
        /// A listing already submitted/published under tracked ids keeps those identity fields,
        /// because changing them afterwards orphans the received SKU and GTIN.
        /// </summary>
        /// <returns>The listing row and an error message when the SKU is taken.</returns>
        protected virtual async Task<(WalmartListing Listing, string SkuConflictError)> SaveListingRowAsync(WalmartAccount account,
            int productId, int combinationId, string sku, string gtin, bool requeue)
        {
            // The length check runs before any lookup, so an overlong SKU never creates or alters
            // a row. It comes back in the same null-listing error shape as a SKU conflict.
            if (sku.Length > WalmartDefaults.MaxSkuLength)
            {
                return (null, $"SKU '{sku}' exceeds Walmart limit of {WalmartDefaults.MaxSkuLength} characters.");
            }

            var utcNow = DateTime.UtcNow;

            // Combination id 0 stands for the product itself, so there is one row per account,
            // product and combination.
            var listing = await _listingService.GetListingAsync(account.Id, productId, combinationId);
            if (listing == null)
            {
                // A new row may not reuse a SKU already held by any row of this account; the
                // message names the holder through BuildListingKey.
                var conflict = await _listingService.GetListingBySkuAsync(account.Id, sku);
                if (conflict != null)
                {
                    return (null, $"SKU '{sku}' is already used by {BuildListingKey(conflict)}");
                }

                listing = new WalmartListing
                {
                    AccountId = account.Id,
                    ProductId = productId,
                    CombinationId = combinationId,
                    Sku = sku,
                    Gtin = gtin,
                    Status = WalmartListingStatus.Pending,
                    CreatedOnUtc = utcNow,
                    UpdatedOnUtc = utcNow
                };

                // New rows already start Pending with no attempts, so requeue has nothing to reset
                // for them and the method returns here.
                await _listingService.InsertListingAsync(listing);

                return (listing, null);
            }

            // Tracks whether any field changed, so the row is written at most once and not at all
            // when nothing differs.
            var update = false;

            //identity is only re-synced while the item is not live on Walmart under tracked ids
            if (string.IsNullOrEmpty(listing.Wpid) && string.IsNullOrEmpty(listing.FeedId))
            {
                // The comparison is case-sensitive, so a SKU differing only in letter case counts
                // as a change and goes through the conflict check.
                if (!string.Equals(listing.Sku, sku, StringComparison.InvariantCulture))
                {
                    var conflict = await _listingService.GetListingBySkuAsync(account.Id, sku);
                    // A hit on this row's own id is not a conflict. Only another row holding the
                    // SKU blocks the change, and in that case this row is left untouched and no
                    // update is written.
                    if (conflict != null && conflict.Id != listing.Id)
                    {
                        return (null, $"SKU '{sku}' is already used by {BuildListingKey(conflict)}");
                    }

                    listing.Sku = sku;
                    update = true;
                }

                if (!string.Equals(listing.Gtin, gtin, StringComparison.InvariantCulture))
                {
                    listing.Gtin = gtin;
                    update = true;
                }
            }

            // Requeue resets the retry state. For example, a row in Error with Attempts 2 and a
            // pending retry time returns to Pending with 0 attempts, no retry time and no last
            // error.
            if (requeue)
            {
                //keeps a feed in flight: its statuses would otherwise be lost
                var submittedInFlight = listing.Status == WalmartListingStatus.Submitted && !string.IsNullOrEmpty(listing.FeedId);
                if (!submittedInFlight)
                {
                    listing.Status = WalmartListingStatus.Pending;
                    listing.Attempts = 0;
                    listing.NextAttemptOnUtc = null;
                    listing.LastError = null;
                    update = true;
                }
            }

            if (update)
            {
                await _listingService.UpdateListingAsync(listing);
            }

            return (listing, null);
        }

        /// <summary>
        /// Writes the listing rows for a product or its combinations (created or updated).
        /// </summary>
        /// <returns>The touched listing rows and the errors that blocked them.</returns>
        protected virtual async Task<(IList<WalmartListing> Listings, IList<string> Errors)> EnqueueProductAsync(WalmartAccount account, Product product, bool requeue)
        {
            var listings = new List<WalmartListing>();
            var errors = new List<string>();

            // Ineligibility stops the whole product before any combination, GTIN or row is looked
            // at.
            var reason = await GetIneligibilityReasonAsync(account, product);
            if (!string.IsNullOrEmpty(reason))
            {
                errors.Add($"Product '{product?.Name}' (#{product?.Id}): {reason}");

                return (listings, errors);
            }

            var name = $"Product '{product.Name}' (#{product.Id})";
            // With no attribute combinations the product itself is listed under combination id 0;
            // otherwise each combination becomes its own row.
            var combinations = await _productAttributeService.GetAllProductAttributeCombinationsAsync(product.Id);

            if (!combinations.Any())
            {
                var gtin = _listingBuilder.GetGtin(product, null);
                if (string.IsNullOrEmpty(gtin))
                {
                    errors.Add($"{name}: no GTIN/barcode.");

                    return (listings, errors);
                }

                var sku = _listingBuilder.GetSellerSku(account, product, null);
                if (string.IsNullOrEmpty(sku))
                {
                    errors.Add($"{name}: no seller SKU and no SKU mapping row in product key '{account.ProductKey}'.");

                    return (listings, errors);
                }

                // The skipped-product marker is cleared only once GTIN and SKU are both known, so
                // a product that still fails these checks keeps its marker.
                await DeleteSkippedProductMarkerAsync(account, product.Id);

                var (listing, skuConflictError) = await SaveListingRowAsync(account, product.Id, 0, sku, gtin, requeue);
                if (listing == null)
                {
                    errors.Add($"{name}: {skuConflictError}");
                }
                else
                {
                    listings.Add(listing);
                }

                return (listings, errors);
            }

            // If not a single combination has a GTIN, the product is reported once instead of once
            // per combination.
            if (!combinations.Any(combination => !string.IsNullOrEmpty(_listingBuilder.GetGtin(product, combination))))
            {
                errors.Add($"{name}: no combination with a GTIN.");

                return (listings, errors);
            }

            //the old skip marker would hide a freshly queued combination
            await DeleteSkippedProductMarkerAsync(account, product.Id);

            // Per-combination errors do not stop the loop. A product with three combinations where
            // one lacks a SKU still yields two rows plus one error.
            foreach (var combination in combinations)
            {
                var gtin = _listingBuilder.GetGtin(product, combination);
                if (string.IsNullOrEmpty(gtin))
                {
                    errors.Add($"{name}, combination #{combination.Id}: no GTIN/barcode.");

                    continue;
                }

                var sku = _listingBuilder.GetSellerSku(account, product, combination);
                if (string.IsNullOrEmpty(sku))
                {
                    errors.Add($"{name}, combination #{combination.Id}: no seller SKU and no SKU mapping row in product key '{account.ProductKey}'.");

                    continue;
                }

                var (listing, skuConflictError) = await SaveListingRowAsync(account, product.Id, combination.Id, sku, gtin, requeue);
                if (listing == null)
                {
                    errors.Add($"{name}, combination #{combination.Id}: {skuConflictError}");

                    continue;
                }

                listings.Add(listing);
            }

            return (listings, errors);
        }

        /// <summary>
        /// Enqueues products for automatic sync until the per-run limit is reached; products
        /// that get no listing are marked skipped.
        /// </summary>
        protected virtual async Task EnqueueAutomaticAsync(WalmartAccount account)
        {
            // Candidate products are capped at the per-run limit, so a large catalog is enqueued
            // over several runs.
            var productIds = await _listingService.GetProductIdsToListAsync(account, WalmartDefaults.AutoEnqueuePerRun);
            if (!productIds.Any())
            {
                return;
            }

            var queued = 0;
            var errors = new List<string>();

            var products = await _productService.GetProductsByIdsAsync(productIds.ToArray());
            foreach (var product in products)
            {
                // Automatic runs pass requeue false, so existing rows keep their status, attempts
                // and retry time, and only identity fields may be re-synced.
                var (listings, productErrors) = await EnqueueProductAsync(account, product, false);

                // Counts products, not rows: a product yielding four combination rows adds one.
                queued += listings.Any() ? 1 : 0;
                errors.AddRange(productErrors);

                if (!listings.Any())
                {
                    // Products that produced no row get a skipped marker that holds their errors.
                    await SaveSkippedProductMarkerAsync(account, product, productErrors);
                }
            }

            // One summary entry is written per run. It is raised to Warning when any product error
            // occurred, and all errors are joined line by line as its details.
            await _logService.LogAsync(account, WalmartLogType.Item, errors.Any() ? WalmartLogLevel.Warning : WalmartLogLevel.Information,
                $"Automatic sync queued {queued} products.{(errors.Any() ? $" {errors.Count} could not be queued." : string.Empty)}",
                errors.Any() ? string.Join(Environment.NewLine, errors) : null);
        }

        /// <summary>
        /// Marks a listing failed. After the maximum attempts an item is abandoned; before
        /// that it is requeued for the next run with a retry delay.
        /// </summary>
        protected virtual async Task FailListingAsync(WalmartAccount account, WalmartListing listing, string error, string reasons, string details, bool log = true)
        {
            //at least one attempt, even when the setting is zero
            var maxAttempts = Math.Max(1, (await LoadSettingsAsync()).MaxAttempts);

            // Example with MaxAttempts 3: failures one and two set Error with a retry time from
            // GetRetryDelay for that attempt count. The third failure reaches 3 >= 3 and abandons
            // the row with no retry time. A setting of 0 becomes 1, so the first failure abandons.
            listing.Attempts++;
            // Clearing the feed id ends the in-flight tracking that SaveListingRowAsync and the
            // upload filters look at.
            listing.FeedId = null;
            // The error text is cut to 4000 characters before storing; the reasons text is stored
            // as given.
            listing.LastError = CommonHelper.EnsureMaximumLength(error, 4000);
            listing.LastReasons = reasons;

            if (listing.Attempts >= maxAttempts)
            {
                listing.Status = WalmartListingStatus.Abandoned;
                listing.NextAttemptOnUtc = null;
            }
            else
            {
                listing.Status = WalmartListingStatus.Error;
                listing.NextAttemptOnUtc = DateTime.UtcNow.Add(GetRetryDelay(listing.Attempts));
            }

            await _listingService.UpdateListingAsync(listing);

            // Logging can be turned off per call; the row is updated either way.
            if (log)
            {
                await _logService.LogAsync(account, WalmartLogType.Item, WalmartLogLevel.Error,
                    $"Item '{listing.Sku}' failed (attempt {listing.Attempts}/{maxAttempts}): {error}", details, productId: listing.ProductId, sku: listing.Sku);
            }
        }

        /// <summary>
        /// Removes a listing from the queue for an ineligible product (no reload required).
        /// </summary>
        protected virtual async Task SkipListingAsync(WalmartAccount account, WalmartListing listing, string reason, string details = null)
        {
            // Skipped rows get no retry time and no feed id. Unlike FailListingAsync, the attempt
            // count is left unchanged.
            listing.Status = WalmartListingStatus.Skipped;
            listing.LastError = CommonHelper.EnsureMaximumLength(reason, 4000);
            listing.NextAttemptOnUtc = null;
            listing.FeedId = null;

            await _listingService.UpdateListingAsync(listing);

            await _logService.LogAsync(account, WalmartLogType.Item, WalmartLogLevel.Warning,
                $"Item '{listing.Sku}' skipped: {reason}", details, productId: listing.ProductId, sku: listing.Sku);
        }
    }
}
