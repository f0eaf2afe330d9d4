/*
 * Uploads shipment tracking for an imported Walmart order and queues orders for that upload.
 * SendOrderTrackingAsync walks the order's shipped shipments in Id order and sends one ship
 * request per shipment, covering the Walmart lines that shipment contains. Progress is recorded in
 * three places: a generic attribute on the shipment, QuantitySent on each Walmart order item, and
 * the tracking status on the Walmart order record. The first failure stops the walk and passes the
 * error to FailTrackingAsync. QueueShipmentAsync moves a record back to Pending and clears its
 * retry counters.
 */
using System.Globalization;
using MelveVo.Plugin.Marketplace.Walmart.Api;
using MelveVo.Plugin.Marketplace.Walmart.Domain;
using Nop.Core;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Shipping;
using Nop.Services.Common;
using Nop.Services.Configuration;
using Nop.Services.Events;
using Nop.Services.Helpers;
using Nop.Services.Localization;
using Nop.Services.Orders;
using Nop.Services.Shipping;

namespace MelveVo.Plugin.Marketplace.Walmart.Services;

/// <summary>
/// Represents the Walmart plugin service
/// </summary>
public partial class WalmartManager
{
    #region Utilities

    /// <summary>
    /// Sends the shipment tracking numbers of an order to Walmart
    /// </summary>
    /// <param name="account">Account</param>
    /// <param name="record">Walmart order</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the number of sent shipments and the error, if any</returns>
    protected virtual async Task<(int Sent, string Error)> SendOrderTrackingAsync(WalmartAccount account, WalmartOrder record)
    {
        // Missing, deleted or cancelled orders need no tracking, so the record is marked
        // NotRequired and saved.
        var order = await _orderService.GetOrderByIdAsync(record.OrderId);
        if (order == null || order.Deleted || order.OrderStatus == OrderStatus.Cancelled)
        {
            record.TrackingStatus = WalmartTrackingStatus.NotRequired;
            await _walmartOrderService.UpdateAsync(record);
            return (0, null);
        }

        // Nothing is sent before Walmart has acknowledged the order, and the record is left
        // unchanged.
        if (record.AcknowledgedOnUtc == null)
            return (0, null);

        var items = await _walmartOrderService.GetItemsAsync(record.Id);
        // Walmart items are keyed by store order item. When several Walmart items map to the same
        // order item, only the first is used; unlinked items (OrderItemId 0) are ignored.
        var itemsByOrderItem = items
            .Where(item => item.OrderItemId > 0)
            .GroupBy(item => item.OrderItemId)
            .ToDictionary(group => group.Key, group => group.First());

        // Only shipments with a ship date count, and Id order fixes the order in which they are
        // sent.
        var shipments = (await _shipmentService.GetShipmentsByOrderIdAsync(order.Id))
            .Where(shipment => shipment.ShippedDateUtc.HasValue)
            .OrderBy(shipment => shipment.Id)
            .ToList();

        // The stored method code is matched case-insensitively against the known codes, and the
        // known code's own spelling is sent. An unknown or empty code falls back to the default.
        var methodCode = WalmartDefaults.MethodCodes
            .FirstOrDefault(code => string.Equals(code, record.MethodCode, StringComparison.InvariantCultureIgnoreCase)) ?? WalmartDefaults.DefaultMethodCode;

        // Uses the trimmed custom order number, or the numeric order Id when that number is blank,
        // cut to the maximum length Walmart accepts.
        var sellerOrderId = CommonHelper.EnsureMaximumLength(!string.IsNullOrWhiteSpace(order.CustomOrderNumber) ? order.CustomOrderNumber.Trim() : order.Id.ToString(CultureInfo.InvariantCulture), WalmartDefaults.MaxSellerOrderIdLength);

        var sent = 0;
        string error = null;
        foreach (var shipment in shipments)
        {
            // Any stored value, either a send timestamp or "skipped", means this shipment is
            // finished and is never sent again.
            if (!string.IsNullOrEmpty(await _genericAttributeService.GetAttributeAsync<string>(shipment, WalmartDefaults.ShipmentTrackingSentAttribute)))
                continue;

            // No attribute is saved here, so the shipment is examined again on later runs once it
            // has a tracking number.
            if (string.IsNullOrWhiteSpace(shipment.TrackingNumber))
            {
                await _logService.LogAsync(account, WalmartLogType.Trace, WalmartLogLevel.Information, $"Shipment {shipment.Id} of order {order.CustomOrderNumber} has no tracking number", orderId: order.Id, purchaseOrderId: record.PurchaseOrderId);
                continue;
            }

            var lines = new List<(WalmartOrderItem Item, int Quantity)>();
            foreach (var shipmentItem in await _shipmentService.GetShipmentItemsByShipmentIdAsync(shipment.Id))
            {
                // A shipment item without a linked Walmart line, or whose line has no line number,
                // cannot be reported.
                if (!itemsByOrderItem.TryGetValue(shipmentItem.OrderItemId, out var item) || string.IsNullOrEmpty(item.LineNumber))
                    continue;

                // Lines pending cancellation are held back only when the account accepts
                // cancellation requests. Otherwise they are shipped with IntentToCancelOverride
                // set.
                if (item.IntentToCancel && account.AcceptCancellationRequests)
                {
                    await _logService.LogAsync(account, WalmartLogType.Trace, WalmartLogLevel.Information, $"Order line {item.LineNumber} ({item.Sku}) is being cancelled, tracking not sent for shipment {shipment.Id}", orderId: order.Id, purchaseOrderId: record.PurchaseOrderId);
                    continue;
                }

                // Sends at most what is still open on the line. For example, Quantity 5, 1
                // cancelled and 2 already sent leaves 2, so a shipment item of 3 sends 2. A line
                // with nothing left gives 0 and is dropped.
                var quantity = Math.Min(shipmentItem.Quantity, item.Quantity - item.QuantityCancelled - item.QuantitySent);
                if (quantity > 0)
                    lines.Add((item, quantity));
            }

            if (!lines.Any())
            {
                // Storing "skipped" keeps a shipment with no eligible lines from being re-examined
                // on every run, even though no tracking was sent for it.
                await _genericAttributeService.SaveAttributeAsync(shipment, WalmartDefaults.ShipmentTrackingSentAttribute, "skipped");
                await _logService.LogAsync(account, WalmartLogType.Trace, WalmartLogLevel.Information, $"Shipment {shipment.Id} of order {order.CustomOrderNumber} does not contain any order lines eligible for tracking", orderId: order.Id, purchaseOrderId: record.PurchaseOrderId);
                continue;
            }

            var carrier = ResolveCarrier(account, order);
            var walmartCarrier = GetWalmartCarrier(carrier);
            var trackingNumber = shipment.TrackingNumber.Trim();

            string trackingUrl = null;
            // Carriers Walmart recognises are sent by name alone. Any other carrier is sent as
            // free text and needs a tracking URL from the shipment's tracker.
            if (walmartCarrier == null)
            {
                var tracker = await _shipmentService.GetShipmentTrackerAsync(shipment);
                trackingUrl = tracker == null ? null : await tracker.GetUrlAsync(trackingNumber, shipment);
                if (string.IsNullOrWhiteSpace(trackingUrl))
                {
                    error = $"No tracking URL could be resolved for carrier {carrier}";
                    await _logService.LogAsync(account, WalmartLogType.Trace, WalmartLogLevel.Warning, $"Shipment {shipment.Id} of order {order.CustomOrderNumber}: {error}", orderId: order.Id, purchaseOrderId: record.PurchaseOrderId);
                    // The loop breaks instead of continuing, so the remaining shipments wait for a
                    // later attempt and the record goes through FailTrackingAsync.
                    break;
                }
            }

            var request = new ShipmentRequest();
            foreach (var (item, quantity) in lines)
            {
                // Builds one order line per eligible Walmart line. All lines share this shipment's
                // carrier, method code, tracking number and ship time; ShippedDateUtc always has a
                // value here because shipments were filtered on it.
                var line = new ShipmentOrderLine
                {
                    LineNumber = item.LineNumber,
                    SellerOrderId = sellerOrderId,
                    IntentToCancelOverride = item.IntentToCancel,
                    OrderLineStatuses =
                    {
                        OrderLineStatus =
                        {
                            new ShipmentLineStatus
                            {
                                Status = WalmartDefaults.LineStatusShipped,
                                StatusQuantity = new StatusQuantity
                                {
                                    UnitOfMeasurement = WalmartDefaults.UnitEach,
                                    Amount = ApiConverter.FormatQuantity(quantity)
                                },
                                TrackingInfo = new ShipmentTrackingInfo
                                {
                                    ShipDateTime = ApiConverter.ToEpochMilliseconds(shipment.ShippedDateUtc!.Value),
                                    CarrierName = walmartCarrier != null
                                        ? new CarrierName { Carrier = walmartCarrier }
                                        : new CarrierName { OtherCarrier = carrier },
                                    MethodCode = methodCode,
                                    TrackingNumber = trackingNumber,
                                    TrackingUrl = trackingUrl
                                }
                            }
                        }
                    }
                };

                request.OrderShipment.OrderLines.OrderLine.Add(line);
            }

            // One ship call per shipment is made against the Walmart purchase order.
            var response = await _walmartHttpClient.ShipOrderLinesAsync(account, record.PurchaseOrderId, request);
            if (!response.IsSuccess)
            {
                // Shipments already sent in this pass stay marked as sent; only the shipments
                // after this one are left for later.
                error = $"Shipment {shipment.Id}: {response.Error}";
                await _logService.LogAsync(account, WalmartLogType.Trace, WalmartLogLevel.Warning, $"Could not send the tracking number {trackingNumber} of order {order.CustomOrderNumber}: {response.Error}", response.FormatDetails(), order.Id, purchaseOrderId: record.PurchaseOrderId);
                break;
            }

            // The sent stamp and the item quantities are written only after Walmart accepted the
            // request, so a failed call leaves the shipment eligible for the next attempt.
            await _genericAttributeService.SaveAttributeAsync(shipment, WalmartDefaults.ShipmentTrackingSentAttribute, DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
            foreach (var (item, quantity) in lines)
            {
                item.QuantitySent += quantity;
                await _walmartOrderService.UpdateItemAsync(item);
            }

            // Walmart's returned order, which may be null, is applied to the full item list.
            await ApplyLineStatesAsync(items, response.Data?.Order);

            sent++;
            var carrierText = walmartCarrier ?? carrier;
            await AddOrderNoteAsync(order.Id, $"Shipment {shipment.Id} was sent to Walmart: carrier {carrierText}, tracking number {trackingNumber}");
            await _logService.LogAsync(account, WalmartLogType.Trace, WalmartLogLevel.Debug, $"Shipment {shipment.Id} of order {order.CustomOrderNumber}: carrier {carrierText}, tracking number {trackingNumber} was acknowledged for {lines.Sum(line => line.Quantity)} item(s)", response.FormatDetails(), order.Id, purchaseOrderId: record.PurchaseOrderId);
        }
        // On error the record is handed to FailTrackingAsync, and the number of shipments sent
        // before the failure is still returned.
        if (!string.IsNullOrEmpty(error))
        {
            await FailTrackingAsync(record, error);
            return (sent, error);
        }

        // The status is Sent only when every item is fully shipped or cancelled; an item of 3 with
        // 2 sent and 1 cancelled counts as complete. With no items, or any quantity left open, it
        // stays Pending. The retry counters and last error are cleared because this pass had no
        // error.
        record.TrackingStatus = items.Any() && items.All(item => item.QuantitySent + item.QuantityCancelled >= item.Quantity) ? WalmartTrackingStatus.Sent : WalmartTrackingStatus.Pending;
        record.TrackingAttempts = 0;
        record.NextTrackingAttemptOnUtc = null;
        record.LastError = null;
        record.WalmartStatus = ComputeWalmartStatus(record, items);
        await _walmartOrderService.UpdateAsync(record);

        return (sent, null);
    }

    #endregion

    #region Methods
    /// <summary>
    /// Queues an order for the shipment tracking upload
    /// </summary>
    /// <param name="shipment">Shipment</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task QueueShipmentAsync(Shipment shipment)
    {
        // Ignores a null shipment and one that has not shipped yet.
        if (shipment?.ShippedDateUtc is null)
            return;

        var record = await _walmartOrderService.GetByOrderIdAsync(shipment.OrderId);
        // Leaves alone orders without a Walmart record, records with the default tracking status,
        // and records whose tracking is already fully Sent.
        if (record == null || record.TrackingStatus == default || record.TrackingStatus == WalmartTrackingStatus.Sent)
            return;

        var account = await _accountService.GetAccountByIdAsync(record.AccountId);
        // Stops if the account is missing or does not have UploadTracking enabled.
        if (account?.UploadTracking != true)
            return;

        // Resets the record to Pending with zero attempts and no next-attempt time.
        record.TrackingStatus = WalmartTrackingStatus.Pending;
        record.TrackingAttempts = 0;
        record.NextTrackingAttemptOnUtc = null;
        await _walmartOrderService.UpdateAsync(record);
    }

    #endregion
}
