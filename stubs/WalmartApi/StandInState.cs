// Stand-in for the Walmart Marketplace API: the in-memory state the stand-in server answers from.
// It is loaded from a JSON file at start or posted by a test, and every call reads and changes it.
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace WalmartApi;

/// <summary>
/// Whole state of the stand-in (its JSON names are the camel-case property names)
/// </summary>
public class StandInData
{
    /// <summary>
    /// Gets or sets the sellers, each with its credentials, items, feeds and orders
    /// </summary>
    public List<Seller> Sellers { get; set; } = new();

    /// <summary>
    /// Gets or sets the Walmart catalog searched by GTIN and matched by item feeds
    /// </summary>
    public List<CatalogEntry> Catalog { get; set; } = new();

    /// <summary>
    /// Gets or sets the access tokens issued
    /// </summary>
    public List<IssuedToken> Tokens { get; set; } = new();

    /// <summary>
    /// Gets or sets the failures the next matching calls answer with
    /// </summary>
    public List<Fault> Faults { get; set; } = new();
}

/// <summary>
/// Seller account
/// </summary>
public class Seller
{
    /// <summary>Gets or sets the OAuth client id</summary>
    public string ClientId { get; set; }

    /// <summary>Gets or sets the OAuth client secret</summary>
    public string ClientSecret { get; set; }

    /// <summary>Gets or sets the lifetime of issued tokens in seconds</summary>
    public int TokenExpiresIn { get; set; }

    /// <summary>Gets or sets the scopes granted, e.g. "marketplace.items": "full"</summary>
    public Dictionary<string, string> Scopes { get; set; } = new();

    /// <summary>Gets or sets the price update quota (none: no limit)</summary>
    public Quota PriceQuota { get; set; }

    /// <summary>Gets or sets the inventory update quota (none: no limit)</summary>
    public Quota InventoryQuota { get; set; }

    /// <summary>Gets or sets the seller's items</summary>
    public List<SellerItem> Items { get; set; } = new();

    /// <summary>Gets or sets the feeds submitted</summary>
    public List<Feed> Feeds { get; set; } = new();

    /// <summary>Gets or sets the buyer orders (Walmart order JSON)</summary>
    public List<JObject> Orders { get; set; } = new();
}

/// <summary>
/// Call quota of one kind of call
/// </summary>
public class Quota
{
    /// <summary>Gets or sets the calls allowed per window</summary>
    public int Limit { get; set; }

    /// <summary>Gets or sets the window length in seconds</summary>
    public int WindowSeconds { get; set; }

    /// <summary>Gets or sets the calls made in the current window</summary>
    public int Used { get; set; }

    /// <summary>Gets or sets the end of the current window</summary>
    public DateTime? ResetAtUtc { get; set; }
}

/// <summary>
/// Walmart catalog entry
/// </summary>
public class CatalogEntry
{
    /// <summary>Gets or sets the GTIN</summary>
    public string Gtin { get; set; }

    /// <summary>Gets or sets the Walmart item id</summary>
    public string ItemId { get; set; }

    /// <summary>Gets or sets the feed type that owns the item content (MP_ITEM, MP_ITEM_INTL, ...)</summary>
    public string FeedType { get; set; } = "MP_ITEM";

    /// <summary>Gets or sets the feed version</summary>
    public string Version { get; set; }

    /// <summary>Gets or sets the product type</summary>
    public string ProductType { get; set; }

    /// <summary>Gets or sets the title</summary>
    public string Title { get; set; }
}

/// <summary>
/// Item of a seller
/// </summary>
public class SellerItem
{
    /// <summary>Gets or sets the SKU</summary>
    public string Sku { get; set; }

    /// <summary>Gets or sets the Walmart partner item id</summary>
    public string Wpid { get; set; }

    /// <summary>Gets or sets the GTIN</summary>
    public string Gtin { get; set; }

    /// <summary>Gets or sets the UPC</summary>
    public string Upc { get; set; }

    /// <summary>Gets or sets the Walmart item id</summary>
    public string ItemId { get; set; }

    /// <summary>Gets or sets the product name</summary>
    public string ProductName { get; set; }

    /// <summary>Gets or sets the product type</summary>
    public string ProductType { get; set; }

    /// <summary>Gets or sets the price</summary>
    public decimal? Price { get; set; }

    /// <summary>Gets or sets the price currency</summary>
    public string Currency { get; set; } = "USD";

    /// <summary>Gets or sets the inventory quantity</summary>
    public int? Quantity { get; set; }

    /// <summary>Gets or sets the shipping weight in pounds</summary>
    public decimal? ShippingWeight { get; set; }

    /// <summary>Gets or sets the condition</summary>
    public string Condition { get; set; }

    /// <summary>Gets or sets the published status (PUBLISHED, UNPUBLISHED, ...)</summary>
    public string PublishedStatus { get; set; }

    /// <summary>Gets or sets the lifecycle status (ACTIVE, ARCHIVED, ...)</summary>
    public string LifecycleStatus { get; set; }

    /// <summary>Gets or sets the reasons the item is not published</summary>
    public List<string> UnpublishedReasons { get; set; }
}

/// <summary>
/// Submitted feed with its per-item results
/// </summary>
public class Feed
{
    /// <summary>Gets or sets the feed id</summary>
    public string FeedId { get; set; }

    /// <summary>Gets or sets the feed type</summary>
    public string FeedType { get; set; }

    /// <summary>Gets or sets the feed status</summary>
    public string FeedStatus { get; set; }

    /// <summary>Gets or sets when the feed was received</summary>
    public DateTime SubmittedOnUtc { get; set; }

    /// <summary>Gets or sets the errors of the feed as a whole</summary>
    public List<FeedError> Errors { get; set; } = new();

    /// <summary>Gets or sets the per-item results</summary>
    public List<FeedItemResult> Items { get; set; } = new();
}

/// <summary>
/// Result of one item of a feed
/// </summary>
public class FeedItemResult
{
    /// <summary>Gets or sets the position of the item in the feed</summary>
    public int Index { get; set; }

    /// <summary>Gets or sets the SKU</summary>
    public string Sku { get; set; }

    /// <summary>Gets or sets the WPID</summary>
    public string Wpid { get; set; }

    /// <summary>Gets or sets the item id</summary>
    public string ItemId { get; set; }

    /// <summary>Gets or sets the ingestion status (SUCCESS, DATA_ERROR)</summary>
    public string IngestionStatus { get; set; }

    /// <summary>Gets or sets the ingestion errors</summary>
    public List<FeedError> Errors { get; set; } = new();
}

/// <summary>
/// Ingestion error
/// </summary>
public class FeedError
{
    /// <summary>Gets or sets the type</summary>
    public string Type { get; set; }

    /// <summary>Gets or sets the code</summary>
    public string Code { get; set; }

    /// <summary>Gets or sets the description</summary>
    public string Description { get; set; }
}

/// <summary>
/// Issued access token
/// </summary>
public class IssuedToken
{
    /// <summary>Gets or sets the token</summary>
    public string Token { get; set; }

    /// <summary>Gets or sets the client id it was issued to</summary>
    public string ClientId { get; set; }

    /// <summary>Gets or sets when it was issued</summary>
    public DateTime IssuedOnUtc { get; set; }

    /// <summary>Gets or sets when it expires</summary>
    public DateTime ExpiresOnUtc { get; set; }
}

/// <summary>
/// Failure answered to the next calls matching the method and path
/// </summary>
public class Fault
{
    /// <summary>Gets or sets the HTTP method (any when empty)</summary>
    public string Method { get; set; }

    /// <summary>Gets or sets the request path, e.g. /v3/items</summary>
    public string Path { get; set; }

    /// <summary>Gets or sets the HTTP status answered</summary>
    public int Status { get; set; }

    /// <summary>Gets or sets how many calls still get the failure</summary>
    public int Times { get; set; } = 1;

    /// <summary>Gets or sets the Retry-After header in seconds sent with the failure (none when null)</summary>
    public int? RetryAfter { get; set; }
}

/// <summary>
/// Holds the state and the calls received; every access goes through <see cref="Sync"/>
/// </summary>
public class StandInStore
{
    /// <summary>
    /// Gets the JSON settings of the state and of every answer
    /// </summary>
    public static JsonSerializerSettings Settings { get; } = new()
    {
        ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() },
        NullValueHandling = NullValueHandling.Ignore,
        DateParseHandling = DateParseHandling.None,
        FloatParseHandling = FloatParseHandling.Decimal,
        DateTimeZoneHandling = DateTimeZoneHandling.Utc,
        Culture = CultureInfo.InvariantCulture
    };

    /// <summary>
    /// Gets the lock guarding the state
    /// </summary>
    public object Sync { get; } = new();

    /// <summary>
    /// Gets the state
    /// </summary>
    public StandInData Data { get; private set; } = new();

    /// <summary>
    /// Gets the calls received since the state was last replaced (method, path, query, headers, body)
    /// </summary>
    public List<JObject> Requests { get; } = new();

    /// <summary>
    /// Replaces the state by the one in the JSON and forgets the calls received
    /// </summary>
    /// <param name="json">State JSON</param>
    public void Replace(string json)
    {
        var data = JsonConvert.DeserializeObject<StandInData>(string.IsNullOrWhiteSpace(json) ? "{}" : json, Settings) ?? new StandInData();
        lock (Sync)
        {
            Data = data;
            Requests.Clear();
        }
    }

    /// <summary>
    /// Gets the state as JSON
    /// </summary>
    public string Export()
    {
        lock (Sync)
            return JsonConvert.SerializeObject(Data, Formatting.Indented, Settings);
    }
}
