/*
 * Tests the Walmart listing jobs against a fixture that joins the plugin to an in-memory Walmart
 * API. The tests read and change that API's sellers, items, feeds and quotas directly through its
 * store. Each test first checks that the public run entry points answer with the licence message
 * among their errors. It then drives the inner steps through f.CallAsync, which is given the
 * method name as a string. Finally it asserts both the listing rows and the API-side state. Call
 * counts come from the store's recorded requests, read under its lock.
 */
using System.Reflection;
using MelveVo.Plugin.Marketplace.Walmart.Domain;
using MelveVo.Plugin.Marketplace.Walmart.Services;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Directory;
using Xunit;

namespace MelveVo.Plugin.Marketplace.Walmart.Tests;

/// <summary>
/// Listing jobs J5-J8: upload, status refresh, removal, price and quantity sync
/// </summary>
public class ListingJobTests
{
    /// <summary>
    /// Inserts a listing for the fixture's account and product with a fixed GTIN; a null wpid
    /// leaves the listing without a WPID. The same instance is returned so tests can assert on the
    /// manager's changes to it; this relies on the repository handing back this object, which the
    /// Assert.Same in the retry test checks.
    /// </summary>
    private static async Task<WalmartListing> AddListingAsync(PluginFixture f, string sku, WalmartListingStatus status, string wpid = null)
    {
        var listing = new WalmartListing
        {
            AccountId = f.Account.Id, ProductId = f.Product.Id, Sku = sku, Gtin = "00012345678905", Wpid = wpid, Status = status,
            CreatedOnUtc = DateTime.UtcNow, UpdatedOnUtc = DateTime.UtcNow
        };
        await f.Repo<WalmartListing>().InsertAsync(listing);
        return listing;
    }

    /// <summary>
    /// Indexes the first seller, so the fixture's state must hold at least one.
    /// </summary>
    private static WalmartApi.Seller Seller(PluginFixture f) => f.WalmartStore.Data.Sellers[0];

    /// <summary>
    /// Counts recorded calls with exactly this method and path; the query is recorded separately,
    /// so it does not affect the match. The count covers every call since the state was last
    /// replaced, not just the current step.
    /// </summary>
    private static int Calls(PluginFixture f, string method, string path)
    {
        // The store requires every access to its state and requests to hold Sync.
        lock (f.WalmartStore.Sync)
            return f.WalmartStore.Requests.Count(request => (string)request["method"] == method && (string)request["path"] == path);
    }

    /// <summary>
    /// The expected refusal text comes from the plugin itself, so the assertions do not depend on
    /// its wording.
    /// </summary>
    private static Task<string> LicenceAsync(PluginFixture f) => f.Get<TestDataPlugin>().GetMessageAboutLicenceAsync();

    /// <summary>J5: the upload runs refuse; behind them a listing goes out in an MP_ITEM feed and the feed poll stamps its WPID</summary>
    [Fact]
    public async Task UploadSendsFeedAndPollStampsWpid()
    {
        await using var f = await PluginFixture.CreateAsync();
        var licence = await LicenceAsync(f);
        Assert.Contains(licence, (await f.Manager.UploadListingsAsync()).Errors);
        // Although refused, this call leaves one Pending listing row for the product; the next
        // line's Single() needs exactly one.
        Assert.Contains(licence, (await f.Manager.UploadProductNowAsync(f.Account.Id, f.Product.Id)).Errors);
        var listing = f.Repo<WalmartListing>().Table.Single();
        Assert.Contains(licence, (await f.Manager.UploadListingsNowAsync([listing.Id])).Errors);
        Assert.Equal((WalmartListingStatus.Pending, "NC-DEMO-SKU-1"), (listing.Status, listing.Sku));

        // EUR becomes the primary store currency and USD gets rate 1.2, so prices must be
        // converted to the item's USD. With the 10% markup, a product price of 10 gives 10 × 1.2 ×
        // 1.1 = 13.2.
        var eur = new Currency { Name = "Euro", CurrencyCode = "EUR", Rate = 1 };
        await f.Repo<Currency>().InsertAsync(eur);
        f.Get<CurrencySettings>().PrimaryStoreCurrencyId = eur.Id;
        // Changes the tracked USD row in place rather than updating it through the repository.
        f.Repo<Currency>().Table.Single(currency => currency.CurrencyCode == "USD").Rate = 1.2m;
        // Kilograms become the base weight and pounds get ratio 2.20462. A weight of 2 kg then
        // gives 4.40924, which is expected as 4.409.
        var kg = new MeasureWeight { Name = "kg", SystemKeyword = "kilograms", Ratio = 1 };
        await f.Repo<MeasureWeight>().InsertAsync(kg);
        await f.Repo<MeasureWeight>().InsertAsync(new MeasureWeight { Name = "lb", SystemKeyword = "pound", Ratio = 2.20462m });
        f.Get<MeasureSettings>().BaseWeightId = kg.Id;
        f.Account.PriceMarkupPercent = 10;

        var result = new WalmartRunResult();
        // Calls the batch step directly, behind the refused public runs. The listing becomes
        // Submitted with the feed's id but still has no WPID, because that arrives only with the
        // feed poll.
        await f.CallAsync<object>("ProcessBatchAsync", f.Account, new List<WalmartListing> { listing }, result);
        var item = Seller(f).Items.Single();
        Assert.Equal((1, WalmartListingStatus.Submitted, 13.2m, Seller(f).Feeds.Single().FeedId, null),
            (result.Succeeded, listing.Status, listing.LastPrice, listing.FeedId, listing.Wpid));
        Assert.Equal((13.2m, 4.409m, "123456789"), (item.Price, item.ShippingWeight, item.ItemId));

        // The poll copies the item's WPID and item id onto the listing and clears FeedId.
        await f.CallAsync<object>("PollFeedsAsync", f.Account);
        Assert.Equal((item.Wpid, "123456789", null), (listing.Wpid, listing.ItemId, listing.FeedId));
    }

    /// <summary>J5 rules: an automatic account queues its eligible products, an unknown GTIN is skipped, a rejected item is retried after its delay then abandoned</summary>
    [Fact]
    public async Task UploadQueuesSkipsRetriesAndAbandons()
    {
        await using var f = await PluginFixture.CreateAsync();
        // This 13-digit GTIN shows up padded to 14 digits in the skip message below.
        var other = new Product { Name = "Other", Sku = "OTHER", Gtin = "4006381333931", Price = 5, ProductType = ProductType.SimpleProduct, Published = true, VisibleIndividually = true };
        var noGtin = new Product { Name = "No GTIN", Sku = "NOGTIN", Price = 5, ProductType = ProductType.SimpleProduct, Published = true, VisibleIndividually = true };
        await f.Repo<Product>().InsertAsync(other);
        await f.Repo<Product>().InsertAsync(noGtin);
        f.Account.ListingMode = ListingMode.Automatic;
        // In automatic mode, each eligible product gets a Pending listing, and a product without a
        // GTIN gets a Skipped one.
        await f.CallAsync<object>("EnqueueAutomaticAsync", f.Account);
        var listings = f.Repo<WalmartListing>().Table.ToList();
        Assert.Equal(["NC-DEMO-SKU-1", "NC-OTHER"], listings.Where(listing => listing.Status == WalmartListingStatus.Pending).Select(listing => listing.Sku));
        Assert.Equal(WalmartListingStatus.Skipped, listings.Single(listing => listing.ProductId == noGtin.Id).Status);

        var skipped = listings.Single(listing => listing.Sku == "NC-OTHER");
        var result = new WalmartRunResult();
        // No catalog entry matches this GTIN, so the listing is counted as skipped and no feed is
        // sent.
        await f.CallAsync<object>("ProcessBatchAsync", f.Account, new List<WalmartListing> { skipped }, result);
        Assert.Equal((1, WalmartListingStatus.Skipped), (result.Skipped, skipped.Status));
        Assert.Equal("No Walmart catalog item has the GTIN 04006381333931. The item must exist in the Walmart catalog before it can be listed.", skipped.LastError);

        var rejected = listings.Single(listing => listing.Sku == "NC-DEMO-SKU-1");
        // Adds a processed feed whose only item failed with one error. The listing's LastError is
        // expected in the form "Code: ERR_X Description: Bad item".
        Seller(f).Feeds.Add(new WalmartApi.Feed
        {
            FeedId = "F1", FeedType = "MP_ITEM", FeedStatus = "PROCESSED", SubmittedOnUtc = DateTime.UtcNow,
            Items = { new() { Sku = rejected.Sku, IngestionStatus = "DATA_ERROR", Errors = { new() { Code = "ERR_X", Description = "Bad item" } } } }
        });
        var listingService = f.Get<WalmartListingService>();
        var maxAttempts = (await f.Manager.LoadSettingsAsync()).MaxAttempts;
        // Each pass puts the listing back to Submitted on F1 so the poll reads the same failure
        // again. After MaxAttempts failures the listing is Abandoned and has no next attempt.
        for (var attempt = 1; attempt <= maxAttempts; attempt++)
        {
            (rejected.Status, rejected.FeedId) = (WalmartListingStatus.Submitted, "F1");
            await f.CallAsync<object>("PollFeedAsync", f.Account, "F1");
            if (attempt > 1)
                continue;

            Assert.Equal((WalmartListingStatus.Error, 1, "Code: ERR_X Description: Bad item"), (rejected.Status, rejected.Attempts, rejected.LastError));
            // After the first failure the listing is not due at once but is due within six
            // minutes. This brackets the retry delay.
            Assert.Empty(await listingService.GetListingsToUploadAsync(f.Account.Id, DateTime.UtcNow, 10));
            Assert.Same(rejected, (await listingService.GetListingsToUploadAsync(f.Account.Id, DateTime.UtcNow.AddMinutes(6), 10)).Single());
        }

        Assert.Equal((WalmartListingStatus.Abandoned, maxAttempts, null), (rejected.Status, rejected.Attempts, rejected.NextAttemptOnUtc));
    }

    /// <summary>J6: the refresh run refuses; a published item makes the listing Published, an unpublished one NotPublished with its reason, a missing one Removed unless just submitted</summary>
    [Fact]
    public async Task RefreshMapsItemStatus()
    {
        await using var f = await PluginFixture.CreateAsync();
        var published = await AddListingAsync(f, "NC-A", WalmartListingStatus.Submitted);
        Assert.Contains(await LicenceAsync(f), (await f.Manager.RefreshListingsNowAsync([published.Id])).Errors);
        var unpublished = await AddListingAsync(f, "NC-B", WalmartListingStatus.Published, "WB");
        var gone = await AddListingAsync(f, "NC-C", WalmartListingStatus.Submitted, "WC");
        // Submitted more than ItemCreationTime ago with no Walmart item, so the check marks it
        // Removed. The listing submitted an hour ago stays Submitted.
        gone.SubmittedOnUtc = DateTime.UtcNow - WalmartDefaults.ItemCreationTime - TimeSpan.FromMinutes(1);
        var fresh = await AddListingAsync(f, "NC-D", WalmartListingStatus.Submitted);
        fresh.SubmittedOnUtc = DateTime.UtcNow.AddHours(-1);
        Seller(f).Items.AddRange([
            new() { Sku = "NC-A", Wpid = "WA", PublishedStatus = "PUBLISHED", LifecycleStatus = "ACTIVE" },
            new() { Sku = "NC-B", Wpid = "WB", PublishedStatus = "UNPUBLISHED", LifecycleStatus = "ACTIVE", UnpublishedReasons = ["Price too high"] }
        ]);

        foreach (var listing in new[] { published, unpublished, gone, fresh })
            Assert.Null(await f.Manager.CheckItemAsync(listing, f.Account));
        Assert.Equal((WalmartListingStatus.Published, "WA"), (published.Status, published.Wpid));
        Assert.Equal((WalmartListingStatus.NotPublished, "Price too high"), (unpublished.Status, unpublished.LastError));
        Assert.Equal((WalmartListingStatus.Removed, WalmartListingStatus.Submitted), (gone.Status, fresh.Status));
    }

    /// <summary>J7: the remove run refuses; behind it the item is retired on Walmart and the listing Removed; a listing never sent is not on Walmart</summary>
    [Fact]
    public async Task RemoveRetiresItem()
    {
        await using var f = await PluginFixture.CreateAsync();
        var listing = await AddListingAsync(f, "NC-A", WalmartListingStatus.Published, "WA");
        Assert.Contains(await LicenceAsync(f), (await f.Manager.RemoveListingsAsync([listing.Id])).Errors);
        // The item is added only after the refused run, so the direct removal below finds it.
        Seller(f).Items.Add(new() { Sku = "NC-A", Wpid = "WA" });

        // Removal sends one DELETE for the SKU, drops the item from the seller and marks the
        // listing Removed.
        Assert.Null(await f.CallAsync<string>("RemoveListingAsync", f.Account, listing));
        Assert.Equal((WalmartListingStatus.Removed, 1), (listing.Status, Calls(f, "DELETE", "/v3/items/NC-A")));
        Assert.Empty(Seller(f).Items);
        // A Pending listing was never sent, so it does not count as being on Walmart.
        var isOnWalmart = typeof(WalmartManager).GetMethod("IsOnWalmart", BindingFlags.NonPublic | BindingFlags.Static);
        Assert.False((bool)isOnWalmart.Invoke(null, [new WalmartListing { Status = WalmartListingStatus.Pending }]));
    }

    /// <summary>J8: the sync runs refuse; behind them a changed price and stock are sent, recorded, and resent only when forced</summary>
    [Fact]
    public async Task PriceQuantitySendsChangedValues()
    {
        await using var f = await PluginFixture.CreateAsync();
        var listing = await AddListingAsync(f, "NC-DEMO-SKU-1", WalmartListingStatus.Published, "WA");
        var licence = await LicenceAsync(f);
        Assert.Contains(licence, (await f.Manager.SyncPriceQuantityAsync()).Errors);
        Assert.Contains(licence, (await f.Manager.SyncPriceQuantityNowAsync([listing.Id])).Errors);
        // Walmart's price and stock (1 and 1) differ from the computed ones. A price of 10 with a
        // 10% markup gives 11, and a stock of 20 less the reserve of 2 gives 18.
        Seller(f).Items.Add(new() { Sku = listing.Sku, Wpid = "WA", Price = 1, Quantity = 1 });
        (f.Account.PriceMarkupPercent, f.Account.QuantityReserve) = (10, 2);

        await f.Manager.RunPriceQuantityAsync(f.Account, null, 10, false, new WalmartRunResult());
        var item = Seller(f).Items.Single();
        Assert.Equal((11m, 18, 11m, 18), (item.Price, item.Quantity, listing.LastPrice, listing.LastQuantity));

        // The values now equal LastPrice and LastQuantity, so nothing is resent and each count
        // stays at 1.
        await f.Manager.RunPriceQuantityAsync(f.Account, null, 10, false, new WalmartRunResult());
        Assert.Equal((1, 1), (Calls(f, "PUT", "/v3/price"), Calls(f, "PUT", "/v3/inventory")));

        // The cap lowers 18 to 15. The forced run for this listing resends the price as well,
        // although 11 is unchanged.
        f.Account.MaxQuantity = 15;
        await f.Manager.RunPriceQuantityAsync(f.Account, [listing], 1, true, new WalmartRunResult());
        Assert.Equal((2, 2, 15, 15), (Calls(f, "PUT", "/v3/price"), Calls(f, "PUT", "/v3/inventory"), item.Quantity, listing.LastQuantity));
    }

    /// <summary>J8 rules: an unknown SKU marks the listing Removed; a spent price quota stops further price calls and logs a warning</summary>
    [Fact]
    public async Task PriceQuantityHandlesUnknownSkuAndSpentQuota()
    {
        await using var f = await PluginFixture.CreateAsync();
        var unknown = await AddListingAsync(f, "NC-X", WalmartListingStatus.Published, "WX");
        // NC-X has no item on the seller, so the listing is marked Removed with the message below.
        await f.Manager.RunPriceQuantityAsync(f.Account, null, 10, false, new WalmartRunResult());
        Assert.Equal((WalmartListingStatus.Removed, "The listing no longer exists on Walmart."), (unknown.Status, unknown.LastError));

        var listings = new[] { await AddListingAsync(f, "NC-A", WalmartListingStatus.Published, "WA"), await AddListingAsync(f, "NC-B", WalmartListingStatus.Published, "WB") };
        Seller(f).Items.AddRange(listings.Select(listing => new WalmartApi.SellerItem { Sku = listing.Sku }));
        // A limit of 0 means the price quota is spent from the start.
        Seller(f).PriceQuota = new() { Limit = 0, WindowSeconds = 3600 };
        int Warnings() => f.Repo<WalmartLog>().Table.Count(log => log.LogLevel == WalmartLogLevel.Warning && log.LogType == WalmartLogType.PriceQuantity);
        var warnings = Warnings();
        await f.Manager.RunPriceQuantityAsync(f.Account, null, 10, false, new WalmartRunResult());
        // The requests are cleared only when the state is replaced, so this count covers both runs
        // in this test.
        Assert.Equal(2, Calls(f, "PUT", "/v3/price"));
        // Neither listing records a price, but both record quantity 20, because the inventory
        // quota has no limit.
        Assert.All(listings, listing => Assert.Equal((null, 20), (listing.LastPrice, listing.LastQuantity)));
        // The spent quota adds a single warning for the run.
        Assert.Equal(warnings + 1, Warnings());
    }

    /// <summary>The runs take only active accounts: an inactive one is not synced</summary>
    [Fact]
    public async Task InactiveAccountIsNotSynced()
    {
        await using var f = await PluginFixture.CreateAsync();
        // This account is inserted without being made active, so only the fixture's account is
        // returned.
        await f.Repo<WalmartAccount>().InsertAsync(new WalmartAccount { Name = "Off", ClientId = "off", ClientSecret = "off", CreatedOnUtc = DateTime.UtcNow });
        var accounts = await f.CallAsync<IList<WalmartAccount>>("GetActiveAccountsAsync", null, null);
        Assert.Equal([f.Account.Id], accounts.Select(account => account.Id));
    }
}
