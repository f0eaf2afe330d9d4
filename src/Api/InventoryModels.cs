/*
 * Holds stock-level bodies for one SKU. The request sends a whole-number amount with its unit,
 * while the reply's amount is a nullable decimal and its available date is raw text that
 * ApiConverter.ParseDate(string) can read.
 */
using Newtonsoft.Json;

namespace MelveVo.Plugin.Marketplace.Walmart.Api;

public class InventoryRequest
{
    [JsonProperty("sku")]
    public string Sku { get; set; }

    [JsonProperty("quantity")]
    public InventoryQuantity Quantity { get; set; }
}

public class InventoryQuantity
{
    [JsonProperty("unit")]
    public string Unit { get; set; }

    /// <summary>
    /// Not nullable, so an unset amount is sent as 0.
    /// </summary>
    [JsonProperty("amount")]
    public int Amount { get; set; }
}

public class InventoryQuantityResponse
{
    [JsonProperty("unit")]
    public string Unit { get; set; }

    [JsonProperty("amount")]
    public decimal? Amount { get; set; }
}

public class InventoryResponse
{
    [JsonProperty("sku")]
    public string Sku { get; set; }

    [JsonProperty("quantity")]
    public InventoryQuantityResponse Quantity { get; set; }

    [JsonProperty("inventoryAvailableDate")]
    public string InventoryAvailableDate { get; set; }
}
