/*
 * Holds order reply shapes, from a list reply down to order lines, their charges and their
 * per-status quantities. WalmartOrderDto is shared by the list reply and the single-order reply,
 * so one mapping path serves both. Date fields stay JToken and are turned into a UTC DateTime or
 * null by ApiConverter.ParseDate(JToken). Quantities arrive as text in StatusQuantity and are read
 * with ApiConverter.ParseQuantity, and the same StatusQuantity type is written back in shipment
 * and cancellation requests.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelveVo.Plugin.Marketplace.Walmart.Api;

/// <summary>
/// Orders sit three levels down, under list, then elements, then order, and any level is null if
/// the reply omits it.
/// </summary>
public class OrderListResponse
{
    [JsonProperty("list")]
    public OrderList List { get; set; }
}

public class OrderList
{
    [JsonProperty("meta")]
    public OrderListMeta Meta { get; set; }

    [JsonProperty("elements")]
    public OrderElements Elements { get; set; }
}

public class OrderListMeta
{
    /// <summary>
    /// The paging fields are nullable, so absent values stay null rather than 0.
    /// </summary>
    [JsonProperty("totalCount")]
    public long? TotalCount { get; set; }

    [JsonProperty("limit")]
    public int? Limit { get; set; }

    [JsonProperty("nextCursor")]
    public string NextCursor { get; set; }
}

public class OrderElements
{
    [JsonProperty("order")]
    public List<WalmartOrderDto> Order { get; set; }
}

public class OrderResponse
{
    [JsonProperty("order")]
    public WalmartOrderDto Order { get; set; }
}

public class WalmartOrderDto
{
    [JsonProperty("purchaseOrderId")]
    public string PurchaseOrderId { get; set; }

    [JsonProperty("customerOrderId")]
    public string CustomerOrderId { get; set; }

    [JsonProperty("customerEmailId")]
    public string CustomerEmailId { get; set; }

    /// <summary>
    /// A raw token instead of DateTime, so that both epoch numbers and date strings deserialize
    /// without error. Read it through ApiConverter.ParseDate, which returns null for a missing or
    /// JSON-null token.
    /// </summary>
    [JsonProperty("orderDate")]
    public JToken OrderDate { get; set; }

    [JsonProperty("orderType")]
    public string OrderType { get; set; }

    [JsonProperty("shippingInfo")]
    public ShippingInfo ShippingInfo { get; set; }

    [JsonProperty("orderLines")]
    public OrderLines OrderLines { get; set; }

    [JsonProperty("shipNode")]
    public ShipNode ShipNode { get; set; }
}

public class ShippingInfo
{
    [JsonProperty("phone")]
    public string Phone { get; set; }

    /// <summary>
    /// Both estimate dates follow the same JToken rule as OrderDate.
    /// </summary>
    [JsonProperty("estimatedDeliveryDate")]
    public JToken EstimatedDeliveryDate { get; set; }

    [JsonProperty("estimatedShipDate")]
    public JToken EstimatedShipDate { get; set; }

    [JsonProperty("methodCode")]
    public string MethodCode { get; set; }

    [JsonProperty("postalAddress")]
    public PostalAddress PostalAddress { get; set; }
}

public class PostalAddress
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("address1")]
    public string Address1 { get; set; }

    [JsonProperty("address2")]
    public string Address2 { get; set; }

    [JsonProperty("city")]
    public string City { get; set; }

    [JsonProperty("state")]
    public string State { get; set; }

    [JsonProperty("postalCode")]
    public string PostalCode { get; set; }

    [JsonProperty("country")]
    public string Country { get; set; }

    [JsonProperty("addressType")]
    public string AddressType { get; set; }
}

public class ShipNode
{
    [JsonProperty("type")]
    public string Type { get; set; }
}

public class OrderLines
{
    [JsonProperty("orderLine")]
    public List<OrderLineDto> OrderLine { get; set; }
}

public class OrderLineDto
{
    /// <summary>
    /// Line numbers are text, and ShipmentOrderLine and CancellationOrderLine use the same string
    /// type and JSON name, so a value read here can be copied over unchanged.
    /// </summary>
    [JsonProperty("lineNumber")]
    public string LineNumber { get; set; }

    [JsonProperty("item")]
    public OrderLineItem Item { get; set; }

    [JsonProperty("charges")]
    public OrderLineCharges Charges { get; set; }

    /// <summary>
    /// The ordered quantity is text. ParseQuantity gives 0 for a missing or unreadable Amount and
    /// rounds fractions, so "1.0" gives 1. OrderLineQuantity itself may be null and needs a check
    /// first.
    /// </summary>
    [JsonProperty("orderLineQuantity")]
    public StatusQuantity OrderLineQuantity { get; set; }

    [JsonProperty("statusDate")]
    public JToken StatusDate { get; set; }

    [JsonProperty("orderLineStatuses")]
    public OrderLineStatuses OrderLineStatuses { get; set; }

    [JsonProperty("fulfillment")]
    public Fulfillment Fulfillment { get; set; }

    /// <summary>
    /// Kept as raw text, and no conversion to bool is done here.
    /// </summary>
    [JsonProperty("intentToCancel")]
    public string IntentToCancel { get; set; }

    [JsonProperty("sellerOrderId")]
    public string SellerOrderId { get; set; }
}

public class OrderLineItem
{
    [JsonProperty("sku")]
    public string Sku { get; set; }

    [JsonProperty("productName")]
    public string ProductName { get; set; }
}

public class OrderLineCharges
{
    [JsonProperty("charge")]
    public List<Charge> Charge { get; set; }
}

public class Charge
{
    [JsonProperty("chargeType")]
    public string ChargeType { get; set; }

    [JsonProperty("chargeName")]
    public string ChargeName { get; set; }

    /// <summary>
    /// Charge and tax amounts are nullable decimals, so a missing amount stays null. Each Money
    /// value carries its own currency string.
    /// </summary>
    [JsonProperty("chargeAmount")]
    public Money ChargeAmount { get; set; }

    [JsonProperty("tax")]
    public ChargeTax Tax { get; set; }
}

public class ChargeTax
{
    [JsonProperty("taxName")]
    public string TaxName { get; set; }

    [JsonProperty("taxAmount")]
    public Money TaxAmount { get; set; }
}

public class Money
{
    [JsonProperty("currency")]
    public string Currency { get; set; }

    [JsonProperty("amount")]
    public decimal? Amount { get; set; }
}

public class StatusQuantity
{
    [JsonProperty("unitOfMeasurement")]
    public string UnitOfMeasurement { get; set; }

    /// <summary>
    /// Text, not a number: incoming values go through ParseQuantity, and FormatQuantity produces
    /// matching invariant-culture text for outgoing ones.
    /// </summary>
    [JsonProperty("amount")]
    public string Amount { get; set; }
}

public class OrderLineStatuses
{
    /// <summary>
    /// A line can list several statuses, each with its own StatusQuantity and optional cancellation
    /// reason.
    /// </summary>
    [JsonProperty("orderLineStatus")]
    public List<OrderLineStatus> OrderLineStatus { get; set; }
}

public class OrderLineStatus
{
    [JsonProperty("status")]
    public string Status { get; set; }

    [JsonProperty("statusQuantity")]
    public StatusQuantity StatusQuantity { get; set; }

    [JsonProperty("cancellationReason")]
    public string CancellationReason { get; set; }

    /// <summary>
    /// Tracking data is left as a raw token, with no typed model on the reading side.
    /// </summary>
    [JsonProperty("trackingInfo")]
    public JToken TrackingInfo { get; set; }
}

public class Fulfillment
{
    [JsonProperty("fulfillmentOption")]
    public string FulfillmentOption { get; set; }

    [JsonProperty("shipMethod")]
    public string ShipMethod { get; set; }

    [JsonProperty("shippingProgramType")]
    public string ShippingProgramType { get; set; }
}
