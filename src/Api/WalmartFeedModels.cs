/*
 * Builds the item-feed body: a header followed by MPItem entries, each wrapping one item under
 * "Item". The JsonProperty names fix the exact casing written out, including the capitalized
 * MPItemFeedHeader, MPItem, Item and ShippingWeight keys beside camel-case neighbors.
 */
using Newtonsoft.Json;

namespace MelveVo.Plugin.Marketplace.Walmart.Api;

public class MpItemFeed
{
    [JsonProperty("MPItemFeedHeader")]
    public MpItemFeedHeader Header { get; set; }

    [JsonProperty("MPItem")]
    public List<MpItem> Items { get; set; } = new();
}

public class MpItemFeedHeader
{
    [JsonProperty("sellingChannel")]
    public string SellingChannel { get; set; }

    [JsonProperty("version")]
    public string Version { get; set; }

    [JsonProperty("locale")]
    public string Locale { get; set; }

    [JsonProperty("processMode")]
    public string ProcessMode { get; set; }

    [JsonProperty("subset")]
    public string Subset { get; set; }
}

public class MpItem
{
    [JsonProperty("Item")]
    public MpItemMatch Item { get; set; }
}

public class MpItemMatch
{
    [JsonProperty("sku")]
    public string Sku { get; set; }

    [JsonProperty("productIdentifiers")]
    public ProductIdentifiers ProductIdentifiers { get; set; }

    /// <summary>
    /// Price and ShippingWeight are not nullable, so unset values are written as 0.
    /// </summary>
    [JsonProperty("price")]
    public decimal Price { get; set; }

    [JsonProperty("ShippingWeight")]
    public decimal ShippingWeight { get; set; }

    [JsonProperty("condition")]
    public string Condition { get; set; }
}

public class ProductIdentifiers
{
    [JsonProperty("productIdType")]
    public string ProductIdType { get; set; }

    [JsonProperty("productId")]
    public string ProductId { get; set; }
}
