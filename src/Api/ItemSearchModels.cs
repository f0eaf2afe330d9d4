/*
 * Holds small reply shapes: item search results, the answer to retiring a SKU, and the
 * UnpublishedReasons wrapper that ItemResponse uses for its list of reasons.
 */
using Newtonsoft.Json;

namespace MelveVo.Plugin.Marketplace.Walmart.Api;

public class ItemSearchResponse
{
    [JsonProperty("items")]
    public List<ItemSearchItem> Items { get; set; }
}

public class ItemSearchItem
{
    [JsonProperty("feedType")]
    public string FeedType { get; set; }

    [JsonProperty("version")]
    public string Version { get; set; }

    [JsonProperty("productType")]
    public string ProductType { get; set; }

    [JsonProperty("itemId")]
    public string ItemId { get; set; }

    [JsonProperty("title")]
    public string Title { get; set; }
}

public class RetireItemResponse
{
    [JsonProperty("sku")]
    public string Sku { get; set; }

    [JsonProperty("message")]
    public string Message { get; set; }
}

public class UnpublishedReasons
{
    /// <summary>
    /// Reasons arrive nested under a "reason" array, and both the wrapper and the list may be null.
    /// </summary>
    [JsonProperty("reason")]
    public List<string> Reason { get; set; }
}
