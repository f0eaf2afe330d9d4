/*
 * Tests the manager's listing queue, its log and personal-data cleanup, and its system-warning
 * handler, all on a plugin built by PluginFixture. Each test opens its own fixture with await
 * using, so the repositories start fresh and nothing carries between tests. The helpers below
 * insert an eligible product with an optional change, queue products by id and return only the
 * errors, and read back the one listing for a product or combination.
 */
using MelveVo.Plugin.Marketplace.Walmart.Domain;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Orders;
using Nop.Core.Events;
using Nop.Web.Areas.Admin.Models.Common;
using Xunit;

namespace MelveVo.Plugin.Marketplace.Walmart.Tests;

public class ListingQueueAndCleanupTests
{
    /// <summary>
    /// Builds a product that passes every eligibility check: simple, published and visible
    /// individually. A test can then break exactly one rule through change, which runs before
    /// InsertAsync, so the stored row already carries it.
    /// </summary>
    private static async Task<Product> AddProductAsync(PluginFixture f, string sku, string gtin, Action<Product> change = null)
    {
        var product = new Product { Name = sku, Sku = sku, Gtin = gtin, ProductType = ProductType.SimpleProduct, Published = true, VisibleIndividually = true };
        change?.Invoke(product);
        await f.Repo<Product>().InsertAsync(product);
        return product;
    }

    private static async Task<IList<string>> EnqueueAsync(PluginFixture f, params int[] productIds) =>
        (await f.Manager.EnqueueProductsAsync(f.Account.Id, productIds)).Errors;

    /// <summary>
    /// Combination id 0 means the product itself. SingleOrDefault gives null when nothing was
    /// queued and throws on two rows, so callers also check the rule of one listing per product and
    /// combination.
    /// </summary>
    private static async Task<WalmartListing> ListingAsync(PluginFixture f, int productId, int combinationId = 0) =>
        (await f.Repo<WalmartListing>().GetAllAsync(q => q.Where(l => l.ProductId == productId && l.CombinationId == combinationId))).SingleOrDefault();

    /// <summary>J4: an eligible product gets a Pending listing; a product without GTIN and a taken SKU are refused</summary>
    [Fact]
    public async Task EnqueueProducts_QueuesListing_RefusesMissingGtinAndTakenSku()
    {
        await using var f = await PluginFixture.CreateAsync();
        // The expected listing SKU is the fixture product's SKU with "NC-" in front, and its GTIN
        // is stored as 14 digits.
        var result = await f.Manager.EnqueueProductsAsync(f.Account.Id, [f.Product.Id]);
        Assert.Equal((1, 0), (result.Queued, result.Errors.Count));
        var listing = Assert.Single(await f.Repo<WalmartListing>().GetAllAsync());
        Assert.Equal((f.Product.Id, "NC-DEMO-SKU-1", "00012345678905", WalmartListingStatus.Pending),
            (listing.ProductId, listing.Sku, listing.Gtin, listing.Status));

        var noGtin = await AddProductAsync(f, "NO-GTIN", null);
        // "DEMO-SKU-1" turns into the same "NC-DEMO-SKU-1" as the fixture product, so it is
        // refused as taken, and the error names the product that holds it.
        var taken = await AddProductAsync(f, "DEMO-SKU-1", "4006381333931");
        result = await f.Manager.EnqueueProductsAsync(f.Account.Id, [noGtin.Id, taken.Id]);
        Assert.Equal(0, result.Queued);
        // Errors come back in the order the ids were passed: the missing GTIN first, then the
        // taken SKU.
        Assert.Equal([$"Product 'NO-GTIN' (#{noGtin.Id}): no GTIN/barcode.", $"Product 'DEMO-SKU-1' (#{taken.Id}): SKU 'NC-DEMO-SKU-1' is already used by {f.Product.Id}"],
            result.Errors);
        Assert.Single(await f.Repo<WalmartListing>().GetAllAsync());
    }

    /// <summary>Ineligible products and an over-long SKU give their reason and no listing</summary>
    [Fact]
    public async Task EnqueueProducts_IneligibleProductsGetTheirReason()
    {
        await using var f = await PluginFixture.CreateAsync();
        // With a store set on the account and no store mapping inserted, the LimitedToStores case
        // fails the store check.
        f.Account.StoreId = 1;
        // Each case changes one property, so the single error belongs to that rule. In the SKU
        // case the prefix makes it 3 + 48 = 51 characters, one over the limit of 50.
        foreach (var (change, reason) in new (Action<Product>, string)[]
        {
            (p => p.Deleted = true, "Product deleted or missing."),
            (p => p.ProductType = ProductType.GroupedProduct, "Product is not a simple product."),
            (p => p.Published = false, "Product is not published."),
            (p => p.VisibleIndividually = false, "Product is not visible individually."),
            (p => p.LimitedToStores = true, "Product is not mapped to the configured store."),
            (p => p.Sku = new string('S', 48), $"SKU 'NC-{new string('S', 48)}' exceeds Walmart limit of 50 characters.")
        })
        {
            var product = await AddProductAsync(f, "P", "4006381333931", change);
            // EndsWith skips the product name and id at the start of the message, and
            // Assert.Single shows that only one reason is given.
            Assert.EndsWith($"(#{product.Id}): {reason}", Assert.Single(await EnqueueAsync(f, product.Id)));
            Assert.Null(await ListingAsync(f, product.Id));
        }
    }

    /// <summary>The SKU follows the account's product key; each combination with a GTIN gets its own listing</summary>
    [Fact]
    public async Task EnqueueProducts_SkuFollowsProductKeyAndCombinations()
    {
        await using var f = await PluginFixture.CreateAsync();
        // The parent has no GTIN, yet the only error names combination #3, so a product with
        // combinations is judged per combination.
        var product = await AddProductAsync(f, "SHIRT", null);
        var combinations = new[] { new ProductAttributeCombination { ProductId = product.Id, Sku = "SHIRT-RED", Gtin = "4006381333931" },
            new ProductAttributeCombination { ProductId = product.Id, Gtin = "96385074" }, new ProductAttributeCombination { ProductId = product.Id, Sku = "SHIRT-X" } };
        foreach (var combination in combinations)
            await f.Repo<ProductAttributeCombination>().InsertAsync(combination);

        Assert.Equal([$"Product 'SHIRT' (#{product.Id}), combination #{combinations[2].Id}: no GTIN/barcode."], await EnqueueAsync(f, product.Id));
        var (red, plain) = (await ListingAsync(f, product.Id, combinations[0].Id), await ListingAsync(f, product.Id, combinations[1].Id));
        Assert.Equal(("NC-SHIRT-RED", "04006381333931"), (red.Sku, red.Gtin));
        // A combination without a SKU gets the parent SKU plus its own id. GTINs are padded with
        // leading zeros to 14 digits: the 13-digit one gets one zero, the 8-digit one gets six.
        Assert.Equal(($"NC-SHIRT-{combinations[1].Id}", "00000096385074"), (plain.Sku, plain.Gtin));

        // The product SKU is cleared to show that the key does not use it. Listings are deleted
        // each round, so queuing builds a fresh SKU instead of keeping the old one.
        foreach (var (key, sku) in new[] { (ProductKey.Id, $"NC-{f.Product.Id}"), (ProductKey.Gtin, "NC-012345678905") })
        {
            f.Account.ProductKey = key;
            f.Product.Sku = null;
            await f.Repo<WalmartListing>().DeleteAsync(l => true);
            Assert.Empty(await EnqueueAsync(f, f.Product.Id));
            Assert.Equal(sku, (await ListingAsync(f, f.Product.Id)).Sku);
        }
    }

    /// <summary>Queuing again resets a failed listing to Pending but keeps a feed in flight</summary>
    [Fact]
    public async Task EnqueueProducts_RequeuesFailedListing_KeepsFeedInFlight()
    {
        await using var f = await PluginFixture.CreateAsync();
        await EnqueueAsync(f, f.Product.Id);
        var listing = await ListingAsync(f, f.Product.Id);
        (listing.Status, listing.Attempts, listing.LastError) = (WalmartListingStatus.Error, 2, "failed");
        await EnqueueAsync(f, f.Product.Id);
        Assert.Equal((WalmartListingStatus.Pending, 0, null), (listing.Status, listing.Attempts, listing.LastError));

        (listing.Status, listing.FeedId) = (WalmartListingStatus.Submitted, "feed-1");
        f.Product.Sku = "RENAMED";
        await EnqueueAsync(f, f.Product.Id);
        Assert.Equal((WalmartListingStatus.Submitted, "NC-DEMO-SKU-1"), (listing.Status, listing.Sku));
    }

    /// <summary>J12: log rows past the retention go; buyer names of old imported orders are removed</summary>
    [Fact]
    public async Task CleanUp_DeletesOldLogRowsAndOldBuyerData()
    {
        await using var f = await PluginFixture.CreateAsync();
        // Rows 31 and 29 days old sit either side of the log retention, so only "recent" remains.
        foreach (var (message, days) in new[] { ("old", 31), ("recent", 29) })
            await f.Repo<WalmartLog>().InsertAsync(new WalmartLog { Message = message, CreatedOnUtc = DateTime.UtcNow.AddDays(-days) });
        await f.Manager.DeleteOldLogRecordsAsync();
        Assert.Equal(["recent"], (await f.Repo<WalmartLog>().GetAllAsync()).Select(log => log.Message));

        var records = new List<(WalmartOrder Record, Address Billing, Address Shipping)>();
        // Orders 91 and 89 days old sit either side of the personal-data cut-off.
        foreach (var days in new[] { 91, 89 })
        {
            // Billing and shipping are separate rows, so the test checks that both are cleared.
            var (billing, shipping) = (new Address { FirstName = "Jane", LastName = "Doe" }, new Address { FirstName = "Jane", LastName = "Doe" });
            await f.Repo<Address>().InsertAsync([billing, shipping]);
            var order = new Order { BillingAddressId = billing.Id, ShippingAddressId = shipping.Id };
            await f.Repo<Order>().InsertAsync(order);
            var record = new WalmartOrder { AccountId = f.Account.Id, OrderId = order.Id, ImportStatus = WalmartOrderImportStatus.Imported, OrderDateUtc = DateTime.UtcNow.AddDays(-days) };
            await f.Repo<WalmartOrder>().InsertAsync(record);
            records.Add((record, billing, shipping));
        }

        await f.Manager.DeletePersonalDataAsync();
        var (old, recent) = (records[0], records[1]);
        Assert.NotNull(old.Record.PiiDeletedOnUtc);
        Assert.All(new[] { old.Billing, old.Shipping }, a => Assert.Equal(("[removed]", "[removed]"), (a.FirstName, a.LastName)));
        Assert.Null(recent.Record.PiiDeletedOnUtc);
        Assert.All(new[] { recent.Billing, recent.Shipping }, a => Assert.Equal(("Jane", "Doe"), (a.FirstName, a.LastName)));
    }

    /// <summary>J15: the host's system-warning event gets one warning with the licence message</summary>
    [Fact]
    public async Task SystemWarnings_GetLicenceWarning()
    {
        await using var f = await PluginFixture.CreateAsync();
        // Starts with an empty warning list, which the plugin's handler fills during PublishAsync.
        var warnings = new SystemWarningCreatedEvent();
        await f.Get<IEventPublisher>().PublishAsync(warnings);
        Assert.Contains(await f.Get<TestDataPlugin>().GetMessageAboutLicenceAsync(), Assert.Single(warnings.SystemWarnings).Text);
    }
}
