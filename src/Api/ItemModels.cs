/*
 * Holds the reply to a request for a seller's item list: the items, an optional total and a cursor
 * string. Each item carries identifiers, name, type, price, published and lifecycle status and
 * unpublished reasons, all kept as received with no mapping to store values.
 */
using Newtonsoft.Json;

namespace MelveVo.Plugin.Marketplace.Walmart.Api;

public class ItemListResponse
{
    /// <summary>
    /// The JSON key is the singular "ItemResponse" even though it holds a list.
    /// </summary>
    [JsonProperty("ItemResponse")]
    public List<ItemResponse> Items { get; set; }

    /// <summary>
    /// Nullable, so a missing total stays null. NextCursor is likewise null when the reply omits
    /// it.
    /// </summary>
    [JsonProperty("totalItems")]
    public long? TotalItems { get; set; }

    [JsonProperty("nextCursor")]
    public string NextCursor { get; set; }
}

public class ItemResponse
{
    [JsonProperty("mart")]
    public string Mart { get; set; }

    [JsonProperty("sku")]
    public string Sku { get; set; }

    [JsonProperty("wpid")]
    public string Wpid { get; set; }

    [JsonProperty("upc")]
    public string Upc { get; set; }

    [JsonProperty("gtin")]
    public string Gtin { get; set; }

    [JsonProperty("productName")]
    public string ProductName { get; set; }

    [JsonProperty("productType")]
    public string ProductType { get; set; }

    [JsonProperty("price")]
    public ItemPrice Price { get; set; }

    [JsonProperty("publishedStatus")]
    public string PublishedStatus { get; set; }

    [JsonProperty("unpublishedReasons")]
    public UnpublishedReasons UnpublishedReasons { get; set; }

    [JsonProperty("lifecycleStatus")]
    public string LifecycleStatus { get; set; }

    [JsonProperty("availability")]
    public string Availability { get; set; }

    [JsonProperty("condition")]
    public string Condition { get; set; }
}

public class ItemPrice
{
    [JsonProperty("currency")]
    public string Currency { get; set; }

    /// <summary>
    /// Nullable, so a price without an amount is not read as 0.
    /// </summary>
    [JsonProperty("amount")]
    public decimal? Amount { get; set; }
}
