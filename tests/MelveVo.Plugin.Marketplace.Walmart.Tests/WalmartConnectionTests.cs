/*
 * Exercises the account connection test, the licence-gated link run with item resolution, and
 * WalmartHttpClient's tokens, headers, retries, errors and quota reading. Each test builds its own
 * fixture and arranges Walmart's answers by editing the Walmart app's Data: seller scopes and
 * items, tokens, faults and quotas. It then checks the requests the app recorded, each a JSON
 * object with its path and headers. Counts of recorded calls prove whether the client reused a
 * token, retried or made no call at all.
 */
using System.Text;
using MelveVo.Plugin.Marketplace.Walmart.Api;
using MelveVo.Plugin.Marketplace.Walmart.Domain;
using MelveVo.Plugin.Marketplace.Walmart.Services;
using Newtonsoft.Json.Linq;
using Nop.Core.Domain.Catalog;
using WalmartApi;
using Xunit;

namespace MelveVo.Plugin.Marketplace.Walmart.Tests;

public class WalmartConnectionTests
{
    /// <summary>
    /// Matches the exact path without query string: inventory calls sent with ?sku= still count
    /// under /v3/inventory, and /v3/items/NC-2 stays apart from /v3/items.
    /// </summary>
    private static List<JObject> Calls(PluginFixture f, string path) => f.WalmartStore.Requests.Where(r => (string)r["path"] == path).ToList();

    /// <summary>
    /// Yields null for a header the request did not carry, which the token and sandbox checks rely
    /// on.
    /// </summary>
    private static string Header(JObject call, string name) => (string)call["headers"][name];

    /// <summary>
    /// Edits to this seller show up in what the fixture's account gets back.
    /// </summary>
    private static Seller Seller(PluginFixture f) => f.WalmartStore.Data.Sellers[0];

    /// <summary>J2: a good account gets its scopes saved and the item count, with a warning for a scope that is not full</summary>
    [Fact]
    public async Task TestConnection_SavesScopesAndItemCount_WarnsScopeNotFull()
    {
        await using var f = await PluginFixture.CreateAsync();
        // One scope below full triggers the warning while the connection still succeeds.
        Seller(f).Scopes["marketplace.orders"] = "view_only";
        Seller(f).Items.AddRange([new SellerItem { Sku = "A" }, new SellerItem { Sku = "B" }]);

        var (scopes, total, error, warning) = await f.Manager.TestConnectionAsync(f.Account);

        Assert.Null(error);
        // The count is exactly the two added items, so the seller starts with none.
        Assert.Equal<long?>(2, total);
        Assert.Equal("Missing Walmart scopes: marketplace.orders = view_only.", warning);
        // Scopes are saved as name = value pairs joined by commas, and the same string is written
        // onto the account object.
        Assert.Equal("marketplace.items = full, marketplace.feeds = full, marketplace.prices = full, marketplace.inventory = full, marketplace.orders = view_only", scopes);
        Assert.Equal(scopes, f.Account.Scopes);
        var log = Assert.Single(await f.Repo<WalmartLog>().GetAllAsync());
        // A successful test with a missing scope still writes one Connection row, at Warning
        // level.
        Assert.Equal((WalmartLogType.Connection, WalmartLogLevel.Warning), (log.LogType, log.LogLevel));
    }

    /// <summary>J2: a wrong secret gives Walmart's error and a Connection log row; missing credentials give the error without a call</summary>
    [Fact]
    public async Task TestConnection_WrongSecretLogsError_MissingCredentialsMakeNoCall()
    {
        await using var f = await PluginFixture.CreateAsync();
        f.Account.ClientSecret = "wrong";
        // Walmart's error message comes back unchanged as Error, while the log row prefixes it
        // with the name of the failed request.
        Assert.Equal("Invalid client id or client secret", (await f.Manager.TestConnectionAsync(f.Account)).Error);
        var log = Assert.Single(await f.Repo<WalmartLog>().GetAllAsync());
        Assert.Equal((WalmartLogType.Connection, WalmartLogLevel.Error, "Token detail request failed: Invalid client id or client secret"),
            (log.LogType, log.LogLevel, log.Message));

        // A blank secret counts as missing: the error comes back and the request count stays the
        // same, so no call was made.
        f.Account.ClientSecret = " ";
        var calls = f.WalmartStore.Requests.Count;
        Assert.Equal("Client ID and Client Secret are required.", (await f.Manager.TestConnectionAsync(f.Account)).Error);
        Assert.Equal(calls, f.WalmartStore.Requests.Count);
    }

    /// <summary>J3: the link run ends at the licence check; behind it items resolve by prefixed SKU, by GTIN and to a combination by its GTIN</summary>
    [Fact]
    public async Task LinkItems_RefusedByLicence_ResolveItemFindsProductsAndCombination()
    {
        await using var f = await PluginFixture.CreateAsync();
        // The public run stops at the licence check with its message as the error and sends
        // nothing to Walmart; ResolveItemAsync is still called directly below.
        Assert.Equal(await f.Get<TestDataPlugin>().GetMessageAboutLicenceAsync(), (await f.Manager.LinkItemsAsync(f.Account.Id)).Error);
        Assert.Empty(f.WalmartStore.Requests);

        var product = new Product { Name = "Shirt", Sku = "SHIRT", ProductType = ProductType.SimpleProduct, Published = true };
        await f.Repo<Product>().InsertAsync(product);
        var combination = new ProductAttributeCombination { ProductId = product.Id, Sku = "SHIRT-RED", Gtin = "4006381333931" };
        await f.Repo<ProductAttributeCombination>().InsertAsync(combination);

        // NC-DEMO-SKU-1 matches after the account prefix NC- is removed, while the bare DEMO-SKU-1
        // matches nothing. With an unknown SKU, 00012345678905 finds the product's 12-digit GTIN,
        // and 04006381333931 finds the combination's 13-digit GTIN along with its product.
        Assert.Equal((f.Product, null), await f.Manager.ResolveItemAsync(f.Account, "NC-DEMO-SKU-1", null));
        Assert.Equal((null, null), await f.Manager.ResolveItemAsync(f.Account, "DEMO-SKU-1", null));
        Assert.Equal((f.Product, null), await f.Manager.ResolveItemAsync(f.Account, "OTHER", "00012345678905"));
        Assert.Equal((product, combination), await f.Manager.ResolveItemAsync(f.Account, "OTHER", "04006381333931"));
    }

    /// <summary>One token per account until it nears expiry, dropped on a 401; the WM_* headers; the sandbox header only for sandbox accounts</summary>
    [Fact]
    public async Task Client_KeepsTokenUntilNearExpiry_SendsWalmartAndSandboxHeaders()
    {
        await using var f = await PluginFixture.CreateAsync();
        var client = f.Get<WalmartHttpClient>();
        Assert.True((await client.GetTokenDetailAsync(f.Account)).IsSuccess);
        // Two calls and one token request: the token is cached and reused.
        Assert.True((await client.GetItemsAsync(f.Account, null, 5)).IsSuccess);
        var token = Assert.Single(Calls(f, "/v3/token"));
        // Basic credentials are the Base64 of client id, colon and client secret, as in the HTTP
        // Basic scheme.
        Assert.Equal("Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("demo-client:demo-secret")), Header(token, "Authorization"));
        var issued = f.WalmartStore.Data.Tokens[0].Token;
        foreach (var call in f.WalmartStore.Requests)
        {
            Assert.Equal("Walmart Marketplace", Header(call, "WM_SVC.NAME"));
            // The token request carries no access token; every other request carries the one
            // Walmart issued.
            Assert.Equal(call == token ? null : issued, Header(call, "WM_SEC.ACCESS_TOKEN"));
            Assert.Null(Header(call, "WM_SANDBOX_ENABLED"));
        }
        // The token, token detail and item calls each get their own correlation id.
        Assert.Equal(3, f.WalmartStore.Requests.Select(call => Header(call, "WM_QOS.CORRELATION_ID")).Distinct().Count());

        // Clearing the issued tokens makes Walmart reject the cached one. The 401 is returned, not
        // retried, and the client drops its token, so the next call fetches a new one.
        f.WalmartStore.Data.Tokens.Clear();
        Assert.Equal(401, (await client.GetItemsAsync(f.Account, null, 5)).StatusCode);
        Assert.True((await client.GetItemsAsync(f.Account, null, 5)).IsSuccess);
        Assert.Equal(2, Calls(f, "/v3/token").Count);

        // A 60-second lifetime counts as near expiry, so each GetTokenDetailAsync on the new
        // account requests a token again: two more token calls, four in all. Id 99 keeps its token
        // apart from the fixture account's.
        Seller(f).TokenExpiresIn = 60;
        var sandbox = new WalmartAccount { Id = 99, ClientId = "demo-client", ClientSecret = "demo-secret", UseSandbox = true };
        await client.GetTokenDetailAsync(sandbox);
        await client.GetTokenDetailAsync(sandbox);
        Assert.Equal(4, Calls(f, "/v3/token").Count);
        // The last four requests, two token and two detail calls, all carry the sandbox header.
        Assert.All(f.WalmartStore.Requests.TakeLast(4), call => Assert.Equal("true", Header(call, "WM_SANDBOX_ENABLED")));
    }

    /// <summary>429 and 5xx are retried (same correlation id) up to three attempts; errors, quota headers and FormatDetails are read from the answer</summary>
    [Fact]
    public async Task Client_RetriesThrottledAndFailedCalls_ReadsErrorsQuotaAndDetails()
    {
        await using var f = await PluginFixture.CreateAsync();
        var client = f.Get<WalmartHttpClient>();
        Seller(f).Items.Add(new SellerItem { Sku = "NC-1" });
        Seller(f).InventoryQuota = new Quota { Limit = 1, WindowSeconds = 3600 };
        // A 429 and then a 500, with no wait, fail the first two attempts; the third succeeds, and
        // all three share one correlation id.
        f.WalmartStore.Data.Faults.AddRange([new Fault { Path = "/v3/items", Status = 429, RetryAfter = 0 }, new Fault { Path = "/v3/items", Status = 500, RetryAfter = 0 }]);

        Assert.True((await client.GetItemsAsync(f.Account, null, 5)).IsSuccess);
        Assert.Single(Calls(f, "/v3/items").Select(call => Header(call, "WM_QOS.CORRELATION_ID")).Distinct());
        Assert.Equal(3, Calls(f, "/v3/items").Count);

        // Three failures in a row use up all three attempts, adding three calls for six in all,
        // and the last failure's status, message and code are returned.
        f.WalmartStore.Data.Faults.Add(new Fault { Path = "/v3/items", Status = 503, RetryAfter = 0, Times = 3 });
        var failed = await client.GetItemsAsync(f.Account, null, 5);
        Assert.Equal((503, "Failure 503 set in the stand-in data", "SYSTEM_ERROR.GMP_GATEWAY_API"), (failed.StatusCode, failed.Error, failed.ErrorCode));
        Assert.Equal(6, Calls(f, "/v3/items").Count);

        // A 404 is not retried: there is one call only.
        var missing = await client.GetItemAsync(f.Account, "NC-2");
        Assert.Equal((404, "Item not found for SKU NC-2", "CONTENT_NOT_FOUND.GMP_ITEM_QUERY_API"), (missing.StatusCode, missing.Error, missing.ErrorCode));
        Assert.Single(Calls(f, "/v3/items/NC-2"));

        var request = new InventoryRequest { Sku = "NC-1", Quantity = new InventoryQuantity { Unit = "EACH", Amount = 7 } };
        var sent = await client.UpdateInventoryAsync(f.Account, request);
        // With a limit of one per hour, the first update leaves 0 remaining and a reset about an
        // hour ahead.
        Assert.Equal((true, 0), (sent.IsSuccess, sent.RateLimitRemaining));
        Assert.InRange(sent.RateLimitResetUtc.Value, DateTime.UtcNow.AddMinutes(59), DateTime.UtcNow.AddMinutes(61));
        var details = sent.FormatDetails();
        Assert.StartsWith($"PUT {f.Walmart.Urls.First()}/v3/inventory?sku=NC-1", details);
        Assert.Contains("\n200  ", details);
        // Three parts after the split mean the amount appears twice in the details text.
        Assert.Equal(3, details.Split("\"amount\": 7").Length);

        // This quota 429 is returned after one call, unlike the throttled item call above, leaving
        // two inventory calls in all.
        var spent = await client.UpdateInventoryAsync(f.Account, request);
        Assert.Equal((429, 0, "REQUEST_THRESHOLD_VIOLATED.GMP_INVENTORY_API"), (spent.StatusCode, spent.RateLimitRemaining, spent.ErrorCode));
        Assert.Equal(2, Calls(f, "/v3/inventory").Count);
    }
}
