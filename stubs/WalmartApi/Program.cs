// Stand-in for the Walmart Marketplace API: an in-memory ASP.NET Core server that answers the plug-in's
// calls from its state (see StandInState.cs) and from what the caller sent. Start it with
//   dotnet run --project stubs/WalmartApi -- --urls http://127.0.0.1:5080 [--data file.json]
// (without --data it loads data.json next to it). Tests may start it in-process with Program.Build.
using System.Globalization;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Http.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WalmartApi;

/// <summary>
/// Entry point and endpoints of the stand-in
/// </summary>
public class Program
{
    #region Fields

    private static readonly string[] _openLineStatuses = ["Created", "Acknowledged"];

    #endregion

    #region Methods

    /// <summary>
    /// Starts the stand-in and serves until stopped
    /// </summary>
    /// <param name="args">Command line arguments (--urls, --data)</param>
    public static void Main(string[] args)
    {
        Build(args).Run();
    }

    /// <summary>
    /// Builds the stand-in server; start it with StartAsync and read its address from Urls
    /// </summary>
    /// <param name="args">Command line arguments, e.g. --urls http://127.0.0.1:0; --data names a state file</param>
    /// <param name="dataJson">State JSON; when null the --data file, else data.json next to the assembly, is loaded</param>
    /// <returns>The server, not started</returns>
    public static WebApplication Build(string[] args, string dataJson = null)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);

        var store = new StandInStore();
        store.Replace(dataJson ?? ReadDataFile(builder.Configuration["data"]));
        builder.Services.AddSingleton(store);

        var app = builder.Build();
        app.Use((context, next) => CheckCallAsync(context, next, store));
        MapStandIn(app, store);
        MapTokens(app, store);
        MapItems(app, store);
        MapFeeds(app, store);
        MapPriceAndInventory(app, store);
        MapOrders(app, store);

        return app;
    }

    #endregion

    #region Utilities

    private static string ReadDataFile(string path)
    {
        if (!string.IsNullOrEmpty(path))
            return File.ReadAllText(path);

        var defaultPath = Path.Combine(AppContext.BaseDirectory, "data.json");
        return File.Exists(defaultPath) ? File.ReadAllText(defaultPath) : null;
    }

    private static IResult Json(object value, int status = StatusCodes.Status200OK)
    {
        // Every answer here is JSON, whatever the Accept header asks for, while the Walmart
        // Marketplace API can also answer in XML when the caller asks for it.
        return Results.Text(JsonConvert.SerializeObject(value, StandInStore.Settings), "application/json", Encoding.UTF8, status);
    }

    private static IResult Error(int status, string code, string field, string description)
    {
        return Json(new
        {
            errors = new[] { new { code, field, description, info = description, severity = "ERROR", category = "DATA" } }
        }, status);
    }

    private static Seller CurrentSeller(HttpContext context) => (Seller)context.Items["seller"];

    private static string Body(HttpContext context) => (string)context.Items["body"];

    private static long EpochMs(DateTime value) => new DateTimeOffset(value).ToUnixTimeMilliseconds();

    private static DateTime? ParseDate(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return null;

        if (value.Trim().All(char.IsDigit) && long.TryParse(value, out var ms))
            return DateTimeOffset.FromUnixTimeMilliseconds(ms).UtcDateTime;

        return DateTimeOffset.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var date) ? date.UtcDateTime : null;
    }

    private static JObject ParseObject(string json) => JsonConvert.DeserializeObject<JObject>(json ?? string.Empty, StandInStore.Settings);

    private static string GtinKey(string gtin) => gtin?.Trim().TrimStart('0');

    private static bool SameSku(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

    private static string NewId(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes));

    /// <summary>
    /// Records the call, answers a pending fault, and for calls other than the token request requires
    /// a valid access token
    /// </summary>
    private static async Task CheckCallAsync(HttpContext context, RequestDelegate next, StandInStore store)
    {
        var request = context.Request;
        if (!request.Path.StartsWithSegments("/v3"))
        {
            await next(context);
            return;
        }

        request.EnableBuffering();
        var body = await new StreamReader(request.Body, Encoding.UTF8, leaveOpen: true).ReadToEndAsync();
        request.Body.Position = 0;
        context.Items["body"] = body;

        // The correlation id is only echoed back. A call that lacks it, or lacks WM_SVC.NAME, is
        // not refused here, while the Walmart API requires both headers.
        string correlationId = request.Headers["WM_QOS.CORRELATION_ID"];
        if (!string.IsNullOrEmpty(correlationId))
            context.Response.Headers["WM_QOS.CORRELATION_ID"] = correlationId;

        IResult refusal = null;
        lock (store.Sync)
        {
            store.Requests.Add(new JObject
            {
                ["method"] = request.Method,
                ["path"] = request.Path.Value,
                ["query"] = request.QueryString.Value,
                ["headers"] = JObject.FromObject(request.Headers.ToDictionary(header => header.Key, header => header.Value.ToString())),
                ["body"] = body
            });

            var fault = store.Data.Faults.FirstOrDefault(fault => fault.Times > 0 &&
                string.Equals(fault.Path, request.Path.Value, StringComparison.OrdinalIgnoreCase) &&
                (string.IsNullOrEmpty(fault.Method) || string.Equals(fault.Method, request.Method, StringComparison.OrdinalIgnoreCase)));
            if (fault != null)
            {
                if (--fault.Times == 0)
                    store.Data.Faults.Remove(fault);
                if (fault.RetryAfter != null)
                    context.Response.Headers.RetryAfter = fault.RetryAfter.Value.ToString(CultureInfo.InvariantCulture);
                refusal = Error(fault.Status, "SYSTEM_ERROR.GMP_GATEWAY_API", null, $"Failure {fault.Status} set in the stand-in data");
            }
            else if (!request.Path.Equals("/v3/token"))
            {
                var token = store.Data.Tokens.FirstOrDefault(token => token.Token == request.Headers["WM_SEC.ACCESS_TOKEN"]);
                var seller = token == null || token.ExpiresOnUtc <= DateTime.UtcNow ? null : store.Data.Sellers.FirstOrDefault(seller => seller.ClientId == token.ClientId);
                if (seller == null)
                    refusal = Error(StatusCodes.Status401Unauthorized, "UNAUTHORIZED.GMP_GATEWAY_API", "WM_SEC.ACCESS_TOKEN", "The access token is missing, unknown or expired");
                context.Items["seller"] = seller;
            }
        }

        if (refusal != null)
        {
            await refusal.ExecuteAsync(context);
            return;
        }

        await next(context);
    }

    #endregion

    #region Stand-in control

    private static void MapStandIn(WebApplication app, StandInStore store)
    {
        //the state, to inspect it or to replace it
        app.MapGet("/_standin/data", () => Results.Text(store.Export(), "application/json"));
        app.MapPost("/_standin/data", async (HttpRequest request) =>
        {
            try
            {
                store.Replace(await new StreamReader(request.Body).ReadToEndAsync());
            }
            catch (JsonException exception)
            {
                return Error(StatusCodes.Status400BadRequest, "INVALID_DATA", null, exception.Message);
            }

            return Results.Text(store.Export(), "application/json");
        });

        //the calls received since the state was last replaced
        app.MapGet("/_standin/requests", () =>
        {
            lock (store.Sync)
                return Results.Text(new JArray(store.Requests).ToString(Formatting.Indented), "application/json");
        });
    }

    #endregion

    #region Tokens

    private static void MapTokens(WebApplication app, StandInStore store)
    {
        // Only the Basic header is read, never the form body. A call without
        // grant_type=client_credentials in its body still gets a token here, while the Walmart
        // token API requires that field.
        app.MapPost("/v3/token", (HttpContext context) =>
        {
            string clientId = null, clientSecret = null;
            if (AuthenticationHeaderValue.TryParse(context.Request.Headers.Authorization, out var authorization) &&
                string.Equals(authorization.Scheme, "Basic", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    var pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Parameter ?? string.Empty));
                    var colon = pair.IndexOf(':');
                    if (colon >= 0)
                        (clientId, clientSecret) = (pair[..colon], pair[(colon + 1)..]);
                }
                catch (FormatException)
                {
                }
            }

            lock (store.Sync)
            {
                var seller = store.Data.Sellers.FirstOrDefault(seller => seller.ClientId == clientId);
                if (seller == null || seller.ClientSecret != clientSecret)
                    return Error(StatusCodes.Status401Unauthorized, "UNAUTHORIZED.GMP_GATEWAY_API", "clientId", "Invalid client id or client secret");

                var now = DateTime.UtcNow;
                store.Data.Tokens.RemoveAll(token => token.ExpiresOnUtc <= now);
                var issued = new IssuedToken
                {
                    Token = NewId(32),
                    ClientId = seller.ClientId,
                    IssuedOnUtc = now,
                    ExpiresOnUtc = now.AddSeconds(seller.TokenExpiresIn)
                };
                store.Data.Tokens.Add(issued);

                return Json(new { access_token = issued.Token, token_type = "Bearer", expires_in = seller.TokenExpiresIn });
            }
        });

        app.MapGet("/v3/token/detail", (HttpContext context) =>
        {
            lock (store.Sync)
            {
                var token = store.Data.Tokens.First(token => token.Token == context.Request.Headers["WM_SEC.ACCESS_TOKEN"]);
                return Json(new
                {
                    expire_at = EpochMs(token.ExpiresOnUtc),
                    issued_at = EpochMs(token.IssuedOnUtc),
                    is_valid = token.ExpiresOnUtc > DateTime.UtcNow,
                    scopes = CurrentSeller(context).Scopes
                });
            }
        });
    }

    #endregion

    #region Items

    private static object ItemJson(SellerItem item)
    {
        return new
        {
            mart = "WALMART_US",
            sku = item.Sku,
            wpid = item.Wpid,
            upc = item.Upc,
            gtin = item.Gtin,
            productName = item.ProductName,
            productType = item.ProductType,
            price = item.Price == null ? null : new { currency = item.Currency, amount = item.Price },
            publishedStatus = item.PublishedStatus,
            unpublishedReasons = item.UnpublishedReasons?.Any() == true ? new { reason = item.UnpublishedReasons } : null,
            lifecycleStatus = item.LifecycleStatus,
            availability = item.Quantity == null ? null : item.Quantity > 0 ? "In_stock" : "Out_of_stock",
            condition = item.Condition
        };
    }

    private static void MapItems(WebApplication app, StandInStore store)
    {
        //the seller's items, a page at a time; the cursor is the offset of the next page
        app.MapGet("/v3/items", (HttpContext context, string nextCursor, int? limit) =>
        {
            var offset = 0;
            if (!string.IsNullOrEmpty(nextCursor) && nextCursor != "*")
            {
                try
                {
                    offset = int.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(nextCursor)), CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                    return Error(StatusCodes.Status400BadRequest, "INVALID_REQUEST_PARAM.GMP_ITEM_QUERY_API", "nextCursor", "The cursor is not valid");
                }
            }

            var size = limit is > 0 ? limit.Value : 20;
            lock (store.Sync)
            {
                var items = CurrentSeller(context).Items;
                var next = offset + size;
                return Json(new Dictionary<string, object>
                {
                    ["ItemResponse"] = items.Skip(offset).Take(size).Select(ItemJson).ToList(),
                    ["totalItems"] = items.Count,
                    ["nextCursor"] = next < items.Count ? Convert.ToBase64String(Encoding.UTF8.GetBytes(next.ToString(CultureInfo.InvariantCulture))) : null
                });
            }
        });

        app.MapGet("/v3/items/search", (HttpContext context, string gtin) =>
        {
            if (string.IsNullOrWhiteSpace(gtin))
                return Error(StatusCodes.Status400BadRequest, "INVALID_REQUEST_PARAM.GMP_ITEM_QUERY_API", "gtin", "A GTIN is required");

            lock (store.Sync)
            {
                return Json(new
                {
                    items = store.Data.Catalog.Where(entry => GtinKey(entry.Gtin) == GtinKey(gtin)).Select(entry => new
                    {
                        feedType = entry.FeedType,
                        version = entry.Version,
                        productType = entry.ProductType,
                        itemId = entry.ItemId,
                        title = entry.Title
                    }).ToList()
                });
            }
        });

        app.MapGet("/v3/items/{sku}", (HttpContext context, string sku) =>
        {
            lock (store.Sync)
            {
                var item = CurrentSeller(context).Items.FirstOrDefault(item => SameSku(item.Sku, sku));
                if (item == null)
                    return Error(StatusCodes.Status404NotFound, "CONTENT_NOT_FOUND.GMP_ITEM_QUERY_API", "sku", $"Item not found for SKU {sku}");

                return Json(new Dictionary<string, object> { ["ItemResponse"] = new[] { ItemJson(item) }, ["totalItems"] = 1 });
            }
        });

        app.MapDelete("/v3/items/{sku}", (HttpContext context, string sku) =>
        {
            lock (store.Sync)
            {
                var removed = CurrentSeller(context).Items.RemoveAll(item => SameSku(item.Sku, sku));
                if (removed == 0)
                    return Error(StatusCodes.Status404NotFound, "CONTENT_NOT_FOUND.GMP_ITEM_INGESTOR_API", "sku", $"Item not found for SKU {sku}");

                return Json(new { sku, message = $"Thank you. Your item {sku} has been submitted for retirement from Walmart Catalog." });
            }
        });
    }

    #endregion

    #region Feeds

    private static object ErrorsJson(List<FeedError> errors)
    {
        return errors.Any() ? new { ingestionError = errors } : null;
    }

    /// <summary>
    /// Processes an MP_ITEM feed at once: each item found in the catalog with a price is created or
    /// updated on the seller, the others get a DATA_ERROR
    /// </summary>
    private static Feed ProcessItemFeed(StandInData data, Seller seller, string content)
    {
        // The feed is processed inside the submitting call and stored as PROCESSED or ERROR, so
        // the first status query already shows the final result. The Walmart API ingests feeds
        // asynchronously, and a feed passes through RECEIVED and INPROGRESS first.
        var feed = new Feed { FeedId = NewId(16), FeedType = "MP_ITEM", FeedStatus = "PROCESSED", SubmittedOnUtc = DateTime.UtcNow };

        JArray rows;
        try
        {
            rows = ParseObject(content)?["MPItem"] as JArray;
        }
        catch (JsonException)
        {
            rows = null;
        }

        if (rows == null)
        {
            feed.FeedStatus = "ERROR";
            feed.Errors.Add(new FeedError { Type = "DATA_ERROR", Code = "ERR_INVALID_FEED", Description = "The feed file is not an MP_ITEM JSON document with an MPItem list" });
            return feed;
        }

        for (var index = 0; index < rows.Count; index++)
        {
            var row = rows[index]["Item"] as JObject ?? new JObject();
            var result = new FeedItemResult { Index = index, Sku = (string)row["sku"], IngestionStatus = "DATA_ERROR" };
            feed.Items.Add(result);

            var gtin = (string)row["productIdentifiers"]?["productId"];
            var price = row["price"]?.Type is JTokenType.Integer or JTokenType.Float ? (decimal)row["price"] : 0m;
            var entry = data.Catalog.FirstOrDefault(entry => !string.IsNullOrWhiteSpace(gtin) && GtinKey(entry.Gtin) == GtinKey(gtin));

            if (string.IsNullOrWhiteSpace(result.Sku))
                result.Errors.Add(new FeedError { Type = "DATA_ERROR", Code = "ERR_SKU_MISSING", Description = "The item has no sku" });
            if (entry == null)
                result.Errors.Add(new FeedError { Type = "DATA_ERROR", Code = "ERR_GTIN_NOT_IN_CATALOG", Description = $"The GTIN {gtin} does not match any item in the Walmart catalog" });
            if (price <= 0)
                result.Errors.Add(new FeedError { Type = "DATA_ERROR", Code = "ERR_INVALID_PRICE", Description = $"The price {price.ToString(CultureInfo.InvariantCulture)} must be greater than 0" });
            if (result.Errors.Any())
                continue;

            var item = seller.Items.FirstOrDefault(item => SameSku(item.Sku, result.Sku));
            if (item == null)
            {
                item = new SellerItem { Sku = result.Sku.Trim(), Wpid = NewId(6), PublishedStatus = "PUBLISHED", LifecycleStatus = "ACTIVE" };
                seller.Items.Add(item);
            }

            item.Gtin = gtin.Trim();
            item.ItemId = entry.ItemId;
            item.ProductName = entry.Title ?? item.ProductName;
            item.ProductType = entry.ProductType ?? item.ProductType;
            item.Price = price;
            item.Currency = "USD";
            item.ShippingWeight = row["ShippingWeight"]?.Type is JTokenType.Integer or JTokenType.Float ? (decimal)row["ShippingWeight"] : item.ShippingWeight;
            item.Condition = (string)row["condition"] ?? item.Condition;

            result.Wpid = item.Wpid;
            result.ItemId = item.ItemId;
            result.IngestionStatus = "SUCCESS";
        }

        return feed;
    }

    private static void MapFeeds(WebApplication app, StandInStore store)
    {
        //the feed file comes as the multipart part "file"
        app.MapPost("/v3/feeds", async (HttpContext context) =>
        {
            var file = context.Request.HasFormContentType ? (await context.Request.ReadFormAsync()).Files.GetFile("file") : null;
            var content = file == null ? null : await new StreamReader(file.OpenReadStream()).ReadToEndAsync();

            lock (store.Sync)
            {
                var seller = CurrentSeller(context);
                // The feedType query parameter, which the Walmart API requires, is not read here:
                // every feed is handled as MP_ITEM.
                var feed = ProcessItemFeed(store.Data, seller, content);
                seller.Feeds.Add(feed);

                return Json(new { feedId = feed.FeedId });
            }
        });

        app.MapGet("/v3/feeds/{feedId}", (HttpContext context, string feedId, bool? includeDetails) =>
        {
            lock (store.Sync)
            {
                var feed = CurrentSeller(context).Feeds.FirstOrDefault(feed => feed.FeedId == feedId);
                if (feed == null)
                    return Error(StatusCodes.Status404NotFound, "CONTENT_NOT_FOUND.GMP_FEED_API", "feedId", $"Feed {feedId} not found");

                return Json(new
                {
                    feedId = feed.FeedId,
                    feedStatus = feed.FeedStatus,
                    feedType = feed.FeedType,
                    feedSubmissionDate = EpochMs(feed.SubmittedOnUtc),
                    itemsReceived = feed.Items.Count,
                    itemsSucceeded = feed.Items.Count(item => item.IngestionStatus == "SUCCESS"),
                    itemsFailed = feed.Items.Count(item => item.IngestionStatus != "SUCCESS"),
                    itemsProcessing = 0,
                    ingestionErrors = ErrorsJson(feed.Errors),
                    itemDetails = includeDetails != true ? null : new
                    {
                        itemIngestionStatus = feed.Items.Select(item => new
                        {
                            sku = item.Sku,
                            wpid = item.Wpid,
                            itemid = item.ItemId,
                            index = item.Index,
                            ingestionStatus = item.IngestionStatus,
                            ingestionErrors = ErrorsJson(item.Errors)
                        }).ToList()
                    }
                });
            }
        });
    }

    #endregion

    #region Price and inventory

    /// <summary>
    /// Counts a call against the quota given in the data, if any, and writes the quota headers
    /// </summary>
    /// <returns>False when the quota is spent</returns>
    private static bool UseQuota(HttpContext context, Quota quota)
    {
        if (quota == null)
            return true;

        var now = DateTime.UtcNow;
        if (quota.ResetAtUtc == null || quota.ResetAtUtc <= now)
        {
            quota.Used = 0;
            quota.ResetAtUtc = now.AddSeconds(quota.WindowSeconds);
        }

        var allowed = quota.Used < quota.Limit;
        if (allowed)
            quota.Used++;

        context.Response.Headers["X-Current-Quota-Remaining"] = Math.Max(0, quota.Limit - quota.Used).ToString(CultureInfo.InvariantCulture);
        context.Response.Headers["X-Current-Quota-Reset-Time"] = EpochMs(quota.ResetAtUtc.Value).ToString(CultureInfo.InvariantCulture);

        return allowed;
    }

    private static void MapPriceAndInventory(WebApplication app, StandInStore store)
    {
        app.MapPut("/v3/price", (HttpContext context) =>
        {
            lock (store.Sync)
            {
                var seller = CurrentSeller(context);
                if (!UseQuota(context, seller.PriceQuota))
                    return Error(StatusCodes.Status429TooManyRequests, "REQUEST_THRESHOLD_VIOLATED.GMP_PRICE_API", null, "The price update quota is spent until the reset time");

                JObject body;
                try
                {
                    body = ParseObject(Body(context)) ?? throw new JsonReaderException("Empty body");
                }
                catch (JsonException)
                {
                    return Error(StatusCodes.Status400BadRequest, "INVALID_REQUEST_CONTENT.GMP_PRICE_API", null, "The body is not a price JSON document");
                }

                var sku = (string)body["sku"];
                var pricing = (body["pricing"] as JArray)?.FirstOrDefault(entry => string.Equals((string)entry["currentPriceType"], "BASE", StringComparison.OrdinalIgnoreCase)) ?? body["pricing"]?.FirstOrDefault();
                var amount = pricing?["currentPrice"]?["amount"]?.Type is JTokenType.Integer or JTokenType.Float ? (decimal)pricing["currentPrice"]["amount"] : 0m;

                var item = seller.Items.FirstOrDefault(item => SameSku(item.Sku, sku));
                if (item == null)
                    return Error(StatusCodes.Status404NotFound, "CONTENT_NOT_FOUND.GMP_PRICE_API", "sku", $"Item not found for SKU {sku}");
                if (amount <= 0)
                    return Error(StatusCodes.Status400BadRequest, "INVALID_REQUEST_CONTENT.GMP_PRICE_API", "currentPrice.amount", "The price must be greater than 0");

                item.Price = amount;
                item.Currency = (string)pricing["currentPrice"]["currency"] ?? item.Currency;

                return Json(new Dictionary<string, object>
                {
                    ["ItemPriceResponse"] = new
                    {
                        mart = "WALMART_US",
                        sku = item.Sku,
                        message = $"Thank you. Your price for {item.Sku} has been updated to {amount.ToString(CultureInfo.InvariantCulture)} {item.Currency}."
                    }
                });
            }
        });

        app.MapPut("/v3/inventory", (HttpContext context, string sku) =>
        {
            lock (store.Sync)
            {
                var seller = CurrentSeller(context);
                if (!UseQuota(context, seller.InventoryQuota))
                    return Error(StatusCodes.Status429TooManyRequests, "REQUEST_THRESHOLD_VIOLATED.GMP_INVENTORY_API", null, "The inventory update quota is spent until the reset time");

                JObject body;
                try
                {
                    body = ParseObject(Body(context)) ?? throw new JsonReaderException("Empty body");
                }
                catch (JsonException)
                {
                    return Error(StatusCodes.Status400BadRequest, "INVALID_REQUEST_CONTENT.GMP_INVENTORY_API", null, "The body is not an inventory JSON document");
                }

                // The Walmart API takes the SKU from the required sku query parameter. This stub
                // also accepts a call without it and then falls back to the sku in the body.
                sku ??= (string)body["sku"];
                var amount = body["quantity"]?["amount"]?.Type is JTokenType.Integer ? (int)body["quantity"]["amount"] : -1;

                var item = seller.Items.FirstOrDefault(item => SameSku(item.Sku, sku));
                if (item == null)
                    return Error(StatusCodes.Status404NotFound, "CONTENT_NOT_FOUND.GMP_INVENTORY_API", "sku", $"Item not found for SKU {sku}");
                if (amount < 0)
                    return Error(StatusCodes.Status400BadRequest, "INVALID_REQUEST_CONTENT.GMP_INVENTORY_API", "quantity.amount", "The quantity must be a whole number of 0 or more");

                item.Quantity = amount;

                return Json(new { sku = item.Sku, quantity = new { unit = (string)body["quantity"]["unit"] ?? "EACH", amount } });
            }
        });
    }

    #endregion

    #region Orders

    private static DateTime? OrderDate(JObject order) => ParseDate((string)order["orderDate"]);

    private static DateTime? ModifiedDate(JObject order)
    {
        return Lines(order).Select(line => ParseDate((string)line["statusDate"])).Append(OrderDate(order)).Max();
    }

    private static IEnumerable<JObject> Lines(JObject order) => (order["orderLines"]?["orderLine"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>();

    private static JArray Statuses(JObject line)
    {
        if (line["orderLineStatuses"] is not JObject wrapper)
            line["orderLineStatuses"] = wrapper = new JObject();
        if (wrapper["orderLineStatus"] is not JArray statuses)
            wrapper["orderLineStatus"] = statuses = new JArray();

        return statuses;
    }

    private static decimal Amount(JToken statusOrQuantity)
    {
        var amount = (string)(statusOrQuantity?["statusQuantity"] ?? statusOrQuantity)?["amount"];
        return decimal.TryParse(amount, NumberStyles.Number, CultureInfo.InvariantCulture, out var value) ? value : 0;
    }

    private static JObject Quantity(decimal amount, string unit)
    {
        return new JObject { ["unitOfMeasurement"] = unit ?? "EACH", ["amount"] = amount.ToString("0.###", CultureInfo.InvariantCulture) };
    }

    /// <summary>
    /// Takes a quantity off the open (created or acknowledged) statuses of a line
    /// </summary>
    /// <returns>Error text, or null when done</returns>
    private static string TakeOpenQuantity(JObject line, decimal quantity)
    {
        var open = Statuses(line).Where(status => _openLineStatuses.Contains((string)status["status"], StringComparer.OrdinalIgnoreCase)).ToList();
        if (quantity <= 0 || open.Sum(Amount) < quantity)
            return $"Line {line["lineNumber"]} has {open.Sum(Amount).ToString(CultureInfo.InvariantCulture)} open unit(s), {quantity.ToString(CultureInfo.InvariantCulture)} asked";

        foreach (var status in open)
        {
            var taken = Math.Min(Amount(status), quantity);
            quantity -= taken;
            if (Amount(status) == taken)
                status.Remove();
            else
                status["statusQuantity"] = Quantity(Amount(status) - taken, (string)status["statusQuantity"]?["unitOfMeasurement"]);
            if (quantity == 0)
                break;
        }

        line["statusDate"] = EpochMs(DateTime.UtcNow);
        return null;
    }

    /// <summary>
    /// Applies the line statuses of a cancellation or shipment request to a copy of the order
    /// </summary>
    /// <returns>The changed order, or the error text</returns>
    private static (JObject Order, string Error) ApplyLineRequest(JObject order, string body, string linesPath, string status)
    {
        JArray requestLines;
        try
        {
            requestLines = ParseObject(body)?.SelectToken(linesPath) as JArray;
        }
        catch (JsonException)
        {
            requestLines = null;
        }

        if (requestLines == null || !requestLines.Any())
            return (null, $"The body has no {linesPath} list");

        var changed = (JObject)order.DeepClone();
        foreach (var requestLine in requestLines)
        {
            var line = Lines(changed).FirstOrDefault(line => (string)line["lineNumber"] == (string)requestLine["lineNumber"]);
            if (line == null)
                return (null, $"The order has no line {requestLine["lineNumber"]}");

            foreach (var requestStatus in requestLine["orderLineStatuses"]?["orderLineStatus"] ?? new JArray())
            {
                if (!string.Equals((string)requestStatus["status"], status, StringComparison.OrdinalIgnoreCase))
                    return (null, $"Line {line["lineNumber"]}: the status must be {status}");

                var error = TakeOpenQuantity(line, Amount(requestStatus));
                if (error != null)
                    return (null, error);

                var unit = (string)requestStatus["statusQuantity"]?["unitOfMeasurement"];
                if (status == "Cancelled")
                {
                    var reason = (string)requestStatus["cancellationReason"];
                    var cancelled = Statuses(line).FirstOrDefault(entry => (string)entry["status"] == status && (string)entry["cancellationReason"] == reason);
                    if (cancelled != null)
                        cancelled["statusQuantity"] = Quantity(Amount(cancelled) + Amount(requestStatus), unit);
                    else
                        Statuses(line).Add(new JObject { ["status"] = status, ["statusQuantity"] = Quantity(Amount(requestStatus), unit), ["cancellationReason"] = reason });
                }
                else
                {
                    var tracking = requestStatus["trackingInfo"];
                    if (string.IsNullOrWhiteSpace((string)tracking?["trackingNumber"]) ||
                        string.IsNullOrWhiteSpace((string)tracking["carrierName"]?["carrier"]) && string.IsNullOrWhiteSpace((string)tracking["carrierName"]?["otherCarrier"]))
                        return (null, $"Line {line["lineNumber"]}: a tracking number and a carrier are required");

                    Statuses(line).Add(new JObject { ["status"] = status, ["statusQuantity"] = Quantity(Amount(requestStatus), unit), ["trackingInfo"] = tracking.DeepClone() });
                }
            }
        }

        return (changed, null);
    }

    /// <summary>
    /// Answers a page of the seller's orders passing the filter; the next page cursor is the query
    /// string of the same filter with the next offset (soIndex)
    /// </summary>
    private static IResult OrderPage(HttpContext context, StandInStore store, Func<JObject, bool> filter)
    {
        var query = context.Request.Query;
        var limit = int.TryParse(query["limit"], out var size) && size > 0 ? size : 100;
        var offset = int.TryParse(query["soIndex"], out var index) && index > 0 ? index : 0;

        lock (store.Sync)
        {
            var orders = CurrentSeller(context).Orders
                .Where(filter)
                .OrderBy(OrderDate).ThenBy(order => (string)order["purchaseOrderId"], StringComparer.Ordinal)
                .ToList();

            string nextCursor = null;
            if (offset + limit < orders.Count)
            {
                var next = new QueryBuilder(query.Where(pair => pair.Key != "soIndex")
                    .SelectMany(pair => pair.Value.Select(value => new KeyValuePair<string, string>(pair.Key, value))));
                next.Add("soIndex", (offset + limit).ToString(CultureInfo.InvariantCulture));
                nextCursor = next.ToQueryString().Value;
            }

            return Json(new
            {
                list = new
                {
                    meta = new { totalCount = orders.Count, limit, nextCursor },
                    elements = new { order = orders.Skip(offset).Take(limit).ToList() }
                }
            });
        }
    }

    private static bool Since(DateTime? value, string from) => ParseDate(from) is not { } start || value >= start;

    private static void MapOrders(WebApplication app, StandInStore store)
    {
        // Orders are filtered only by their creation date, so acknowledged, cancelled or shipped
        // orders are still listed. The Walmart released-orders call returns only orders whose
        // lines are still in Created status.
        app.MapGet("/v3/orders/released", (HttpContext context, string createdStartDate) =>
            OrderPage(context, store, order => Since(OrderDate(order), createdStartDate)));

        app.MapGet("/v3/orders", (HttpContext context, string createdStartDate, string lastModifiedStartDate) =>
            OrderPage(context, store, order => Since(OrderDate(order), createdStartDate) && Since(ModifiedDate(order), lastModifiedStartDate)));

        app.MapPost("/v3/orders/{purchaseOrderId}/{action}", (HttpContext context, string purchaseOrderId, string action) =>
        {
            lock (store.Sync)
            {
                var orders = CurrentSeller(context).Orders;
                var order = orders.FirstOrDefault(order => (string)order["purchaseOrderId"] == purchaseOrderId);
                if (order == null)
                    return Error(StatusCodes.Status404NotFound, "CONTENT_NOT_FOUND.GMP_ORDER_API", "purchaseOrderId", $"Order {purchaseOrderId} not found");

                JObject changed;
                string error = null;
                switch (action)
                {
                    case "acknowledge":
                        changed = order;
                        foreach (var line in Lines(order))
                        {
                            var created = Statuses(line).Where(status => (string)status["status"] == "Created").ToList();
                            if (!created.Any())
                                continue;

                            var acknowledged = Statuses(line).FirstOrDefault(status => (string)status["status"] == "Acknowledged");
                            if (acknowledged == null)
                                Statuses(line).Add(acknowledged = new JObject { ["status"] = "Acknowledged", ["statusQuantity"] = Quantity(0, (string)created[0]["statusQuantity"]?["unitOfMeasurement"]) });
                            acknowledged["statusQuantity"] = Quantity(Amount(acknowledged) + created.Sum(Amount), (string)acknowledged["statusQuantity"]?["unitOfMeasurement"]);
                            created.ForEach(status => status.Remove());
                            line["statusDate"] = EpochMs(DateTime.UtcNow);
                        }
                        break;
                    case "cancel":
                        (changed, error) = ApplyLineRequest(order, Body(context), "orderCancellation.orderLines.orderLine", "Cancelled");
                        break;
                    case "shipping":
                        (changed, error) = ApplyLineRequest(order, Body(context), "orderShipment.orderLines.orderLine", "Shipped");
                        break;
                    default:
                        return Results.NotFound();
                }

                if (error != null)
                    return Error(StatusCodes.Status400BadRequest, "INVALID_REQUEST_CONTENT.GMP_ORDER_API", "orderLines", error);

                orders[orders.IndexOf(order)] = changed;
                return Json(new { order = changed });
            }
        });
    }

    #endregion
}
