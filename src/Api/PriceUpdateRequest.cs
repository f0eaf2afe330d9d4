/*
 * Builds the price update body for one SKU, with a list of price entries that starts empty so
 * entries can be added directly.
 */
using Newtonsoft.Json;

namespace MelveVo.Plugin.Marketplace.Walmart.Api;

public class PriceUpdateRequest
{
    [JsonProperty("sku")]
    public string Sku { get; set; }

    [JsonProperty("pricing")]
    public List<PricingEntry> Pricing { get; set; } = new();
}

public class PricingEntry
{
    [JsonProperty("currentPriceType")]
    public string CurrentPriceType { get; set; }

    [JsonProperty("currentPrice")]
    public PriceAmount CurrentPrice { get; set; }
}

public class PriceAmount
{
    [JsonProperty("currency")]
    public string Currency { get; set; }

    /// <summary>
    /// Not nullable, so an unset amount is written as 0 alongside whatever currency is set.
    /// </summary>
    [JsonProperty("amount")]
    public decimal Amount { get; set; }
}
