/*
 * Builds request bodies for reporting shipment and cancellation of order lines. Every wrapper
 * level is created with new(), so a body is built by adding lines straight into
 * OrderShipment.OrderLines.OrderLine or OrderCancellation.OrderLines.OrderLine, and statuses into
 * each line's OrderLineStatuses.OrderLineStatus. StatusQuantity and TrackingInfo are not
 * pre-created and stay null until assigned.
 */
using Newtonsoft.Json;

namespace MelveVo.Plugin.Marketplace.Walmart.Api;

public class ShipmentRequest
{
    [JsonProperty("orderShipment")]
    public OrderShipment OrderShipment { get; set; } = new();
}

public class OrderShipment
{
    [JsonProperty("orderLines")]
    public ShipmentOrderLines OrderLines { get; set; } = new();
}

public class ShipmentOrderLines
{
    [JsonProperty("orderLine")]
    public List<ShipmentOrderLine> OrderLine { get; set; } = new();
}

public class ShipmentOrderLine
{
    /// <summary>
    /// Same string type and JSON name as OrderLineDto.LineNumber, so a line number read from an
    /// order can be passed back unchanged.
    /// </summary>
    [JsonProperty("lineNumber")]
    public string LineNumber { get; set; }

    [JsonProperty("sellerOrderId")]
    public string SellerOrderId { get; set; }

    /// <summary>
    /// A non-nullable bool, so false is written unless it is set.
    /// </summary>
    [JsonProperty("intentToCancelOverride")]
    public bool IntentToCancelOverride { get; set; }

    [JsonProperty("orderLineStatuses")]
    public ShipmentLineStatuses OrderLineStatuses { get; set; } = new();
}

public class ShipmentLineStatuses
{
    [JsonProperty("orderLineStatus")]
    public List<ShipmentLineStatus> OrderLineStatus { get; set; } = new();
}

public class ShipmentLineStatus
{
    [JsonProperty("status")]
    public string Status { get; set; }

    [JsonProperty("statusQuantity")]
    public StatusQuantity StatusQuantity { get; set; }

    [JsonProperty("trackingInfo")]
    public ShipmentTrackingInfo TrackingInfo { get; set; }
}

public class ShipmentTrackingInfo
{
    /// <summary>
    /// Epoch milliseconds, as produced by ApiConverter.ToEpochMilliseconds. Left unset it is 0, the
    /// Unix epoch start.
    /// </summary>
    [JsonProperty("shipDateTime")]
    public long ShipDateTime { get; set; }

    /// <summary>
    /// Carrier and OtherCarrier are separate plain strings, and no choice between them is enforced
    /// here.
    /// </summary>
    [JsonProperty("carrierName")]
    public CarrierName CarrierName { get; set; }

    [JsonProperty("methodCode")]
    public string MethodCode { get; set; }

    [JsonProperty("trackingNumber")]
    public string TrackingNumber { get; set; }

    [JsonProperty("trackingURL")]
    public string TrackingUrl { get; set; }
}

public class CarrierName
{
    [JsonProperty("carrier")]
    public string Carrier { get; set; }

    [JsonProperty("otherCarrier")]
    public string OtherCarrier { get; set; }
}

public class CancellationRequest
{
    [JsonProperty("orderCancellation")]
    public OrderCancellation OrderCancellation { get; set; } = new();
}

public class OrderCancellation
{
    [JsonProperty("orderLines")]
    public CancellationOrderLines OrderLines { get; set; } = new();
}

public class CancellationOrderLines
{
    [JsonProperty("orderLine")]
    public List<CancellationOrderLine> OrderLine { get; set; } = new();
}

public class CancellationOrderLine
{
    [JsonProperty("lineNumber")]
    public string LineNumber { get; set; }

    /// <summary>
    /// Pre-created, so statuses can be added without a null check. StatusQuantity inside each
    /// status is still null until assigned.
    /// </summary>
    [JsonProperty("orderLineStatuses")]
    public CancellationLineStatuses OrderLineStatuses { get; set; } = new();
}

public class CancellationLineStatuses
{
    [JsonProperty("orderLineStatus")]
    public List<CancellationLineStatus> OrderLineStatus { get; set; } = new();
}

public class CancellationLineStatus
{
    [JsonProperty("status")]
    public string Status { get; set; }

    /// <summary>
    /// The reason is plain text, and no values are checked here.
    /// </summary>
    [JsonProperty("cancellationReason")]
    public string CancellationReason { get; set; }

    [JsonProperty("statusQuantity")]
    public StatusQuantity StatusQuantity { get; set; }
}
