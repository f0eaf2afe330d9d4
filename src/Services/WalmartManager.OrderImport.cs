/*
 * Brings one Walmart order, as returned by the API, into nopCommerce in one of two ways.
 * ImportReleasedOrderAsync handles a newly released order: it decides whether to skip it, creates
 * the nop order and acknowledges it on Walmart. UpdateImportedOrderAsync brings an already
 * imported order up to date. Both read and write the WalmartOrder record that links the Walmart
 * purchase order to the nop order through OrderId. The import method adds to the run counters in
 * WalmartRunResult and returns whether the order needs attention. The update method applies
 * Walmart's line states to the stored items and then derives the cancellation, shipping and
 * tracking state from those items.
 */
using System.Globalization;
using Nop.Core;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Shipping;
using MelveVo.Plugin.Marketplace.Walmart.Api;
using MelveVo.Plugin.Marketplace.Walmart.Domain;

namespace MelveVo.Plugin.Marketplace.Walmart.Services;

/// <summary>
/// Imports released Walmart.com orders as nopCommerce orders and acknowledges them, and keeps already
/// imported orders in sync with Walmart's cancellations and shipments.
/// </summary>
public partial class WalmartManager
{
    #region Order import

    /// <summary>
    /// Updates an already imported Walmart order record and its lines from Walmart's current state: applies
    /// line states (recording any quantity newly cancelled by Walmart), keeps the Walmart status in sync and
    /// cancels the nop order once Walmart has cancelled every line.
    /// </summary>
    protected virtual async Task UpdateImportedOrderAsync(WalmartAccount account, WalmartOrder record, WalmartOrderDto walmartOrder)
    {
        // The item list is passed to ApplyLineStatesAsync and then reused for every aggregate
        // below, so the status and quantity checks see whatever that call applied.
        var items = await _walmartOrderService.GetItemsAsync(record.Id);
        // The lines with newly cancelled quantity are kept only for the note and warning written
        // further down.
        var newlyCancelled = await ApplyLineStatesAsync(items, walmartOrder);

        // The previous status is captured before it is recomputed because the end of the method
        // compares against it to decide whether a note is needed.
        var previousStatus = record.WalmartStatus;
        // The flag as it stood before this sync is handed to HandleCancellationRequestsAsync.
        var wasRequested = record.CancellationRequested;
        record.WalmartStatus = ComputeWalmartStatus(record, items);
        // The request flag stays set only while some line is marked intent-to-cancel and still has
        // open quantity. Once that quantity is shipped or cancelled, the flag clears.
        record.CancellationRequested = items.Any(item => item.IntentToCancel && GetOpenQuantity(item) > 0);

        var order = await _orderService.GetOrderByIdAsync(record.OrderId);
        // With the nop order missing or soft-deleted there is nothing to ship. Tracking is marked
        // NotRequired and the record is saved without touching order status or notes.
        if (order == null || order.Deleted)
        {
            record.TrackingStatus = WalmartTrackingStatus.NotRequired;
            await _walmartOrderService.UpdateAsync(record);
            return;
        }

        var orderChanged = false;
        // At least one item is required, so an order with no stored items counts as neither
        // cancelled nor shipped. Lines of 2 and 1 with cancelled quantities 2 and 1 qualify;
        // cancelled quantities 2 and 0 do not.
        var allCancelled = items.Any() && items.All(item => item.QuantityCancelled >= item.Quantity);
        // Lines cancelled in full are dropped here, so they cannot block or satisfy the shipped
        // check.
        var activeItems = items.Where(item => item.Quantity - item.QuantityCancelled > 0).ToList();
        // Each remaining line must be covered by shipped plus cancelled quantity, and at least one
        // unit must actually have shipped. A line of 3 with 1 cancelled and 2 shipped gives 2+1>=3
        // and a sum of 2>0, so it counts as shipped. The same line with 0 shipped stays open.
        var allShipped = activeItems.Any() && activeItems.All(item => item.QuantityShipped + item.QuantityCancelled >= item.Quantity) && activeItems.Sum(item => item.QuantityShipped) > 0;
        var anyShipped = items.Any(item => item.QuantityShipped > 0);

        // The branches are exclusive in this order: full cancellation wins over shipment, and
        // partial shipment is only considered when neither holds.
        if (allCancelled)
        {
            await CancelNopOrderAsync(account, record, order);
        }
        else if (allShipped)
        {
            // Orders already cancelled or already Shipped or Delivered are left alone, so repeated
            // syncs neither revert a delivered order nor add the same note again.
            if (order.OrderStatus != OrderStatus.Cancelled && order.ShippingStatus is not (ShippingStatus.Shipped or ShippingStatus.Delivered))
            {
                order.ShippingStatus = ShippingStatus.Shipped;
                order.OrderStatus = OrderStatus.Complete;
                orderChanged = true;

                await AddOrderNoteAsync(order.Id, "Order processed by status being updated to Shipped, automated backend counting as complete on fulfillment");
            }

            // Tracking is left Pending only when some line has a nonzero QuantitySent; otherwise
            // it is set to NotRequired.
            record.TrackingStatus = items.Any(item => item.QuantitySent > 0) ? WalmartTrackingStatus.Pending : WalmartTrackingStatus.NotRequired;
        }
        else if (anyShipped && order.ShippingStatus == ShippingStatus.NotYetShipped && order.OrderStatus != OrderStatus.Cancelled)
        {
            // Some quantities have shipped while others are still open: show as Partially shipped.
            order.ShippingStatus = ShippingStatus.PartiallyShipped;
            // This fires only from NotYetShipped, so later syncs of a partially shipped order
            // change nothing here.
            orderChanged = true;
        }

        // Cancellations of only some lines by Walmart get a note and a warning. A full
        // cancellation is handled by CancelNopOrderAsync above and is not reported again here.
        if (newlyCancelled.Any() && !allCancelled)
        {
            await AddOrderNoteAsync(order.Id, $"Walmart cancelled {FormatLines(newlyCancelled)}, despite nop not requesting cancellation. Updating order status, stocks and refund appropriately.");
            await _logService.LogAsync(account, WalmartLogType.OrderImport, WalmartLogLevel.Warning, $"Walmart order {record.PurchaseOrderId} had lines cancelled by Walmart, despite nop not requesting cancellation: {FormatLines(newlyCancelled)}", orderId: order.Id, purchaseOrderId: record.PurchaseOrderId);
        }

        // The record is saved before the order update and the cancellation handling, so the
        // computed status and flags persist even if a later step throws.
        await _walmartOrderService.UpdateAsync(record);

        if (orderChanged)
            await _orderService.UpdateOrderAsync(order);

        // Cancellation requests are only processed while the nop order is still live.
        if (!allCancelled && order.OrderStatus != OrderStatus.Cancelled)
            await HandleCancellationRequestsAsync(account, record, items, order, wasRequested);

        // The status is computed a second time because HandleCancellationRequestsAsync has
        // received the same items and record. The comparison below uses this final value.
        record.WalmartStatus = ComputeWalmartStatus(record, items);
        await _walmartOrderService.UpdateAsync(record);

        // The case-insensitive comparison means the note and log entry are written only when the
        // status text really differs from the one before the sync.
        if (!string.Equals(previousStatus, record.WalmartStatus, StringComparison.InvariantCultureIgnoreCase))
        {
            // Record the change as an order note so the store owner and staff see it in the nopCommerce order history.
            await AddOrderNoteAsync(order.Id, $"Walmart order status: {previousStatus} → {record.WalmartStatus}.");

            await _logService.LogAsync(account, WalmartLogType.OrderImport, WalmartLogLevel.Information,
                $"Walmart order {record.PurchaseOrderId} status {record.WalmartStatus}; nop Order #{order.CustomOrderNumber} status {order.OrderStatus}, {order.PaymentStatus}, {order.ShippingStatus}",
                orderId: order.Id, purchaseOrderId: record.PurchaseOrderId);
        }
    }

    /// <summary>
    /// Imports one released Walmart order into nopCommerce and acknowledges it. Orders placed before the
    /// configured import-from date, fulfilled by a Walmart fulfillment center or fully cancelled are skipped
    /// and recorded without being acknowledged.
    /// </summary>
    protected virtual async Task<bool> ImportReleasedOrderAsync(WalmartAccount account, WalmartOrderDto walmartOrder, WalmartOrder? record, WalmartRunResult result)
    {
        // The trimmed id is taken before the try block so the catch block can look the record up
        // again.
        var purchaseOrderId = walmartOrder.PurchaseOrderId.Trim();
        // Processed is counted once per call, and each path then adds one of Succeeded, Skipped or
        // Failed.
        result.Processed++;

        try
        {
            // An already imported order is never created again. The only remaining work is
            // acknowledging it while AcknowledgedOnUtc is still empty.
            if (record != null && record.ImportStatus == WalmartOrderImportStatus.Imported && record.OrderId > 0)
            {
                if (record.AcknowledgedOnUtc == null)
                {
                    if (await AcknowledgeOrderAsync(account, record))
                        result.Succeeded++;
                    else
                        result.Failed++;
                }
                else
                    result.Skipped++;

                // False is returned even when the acknowledgement failed; that failure is counted
                // as Failed only.
                return false;
            }

            // A skipped record keeps the order out of every later run until the record is removed,
            // which RetryImportAsync does.
            if (record != null && record.ImportStatus == WalmartOrderImportStatus.Skipped)
            {
                result.Skipped++;
                return false;
            }

            string? skipReason = null;
            var orderDate = ApiConverter.ParseDate(walmartOrder.OrderDate);

            // Missing order lines give an empty list, which is not treated as fully cancelled, so
            // a line-less order falls through to the date and ship node checks.
            var lineStates = (walmartOrder.OrderLines?.OrderLine ?? []).Select(GetLineState).ToList();
            // The reasons are checked in order, so an order that is both fully cancelled and too
            // old is recorded with the cancellation reason.
            if (lineStates.Any() && lineStates.All(state => state.QuantityCancelled >= state.Quantity))
            {
                skipReason = "Every ordered quantity was already cancelled by Walmart.";
            }
            else if (account.ImportOrdersFromUtc != null && orderDate != null && orderDate.Value < account.ImportOrdersFromUtc.Value)
            {
                skipReason = $"The order was placed before the configured import-from date ({account.ImportOrdersFromUtc.Value.ToString("g", CultureInfo.InvariantCulture)} UTC).";
            }
            else if (!string.IsNullOrWhiteSpace(walmartOrder.ShipNode?.Type) && !string.Equals(walmartOrder.ShipNode.Type.Trim(), WalmartDefaults.SellerFulfilledShipNode, StringComparison.InvariantCultureIgnoreCase))
            {
                skipReason = $"The order is fulfilled by a {walmartOrder.ShipNode.Type} (Walmart) fulfillment center; only seller fulfilled orders are imported.";
            }

            if (!string.IsNullOrEmpty(skipReason))
            {
                // Skipped orders are saved with OrderId 0 and are not acknowledged on Walmart.
                await SaveOrderRecordAsync(account, record, walmartOrder, WalmartOrderImportStatus.Skipped, orderId: 0, WalmartTrackingStatus.NotRequired, skipReason);
                result.Skipped++;
                return false;
            }

            // A status other than Imported on the returned record means CreateNopOrderAsync did
            // not create the order; the reason is read from LastError below.
            record = await CreateNopOrderAsync(account, record, walmartOrder);

            if (record.ImportStatus != WalmartOrderImportStatus.Imported)
            {
                await _logService.LogAsync(account, WalmartLogType.OrderImport, WalmartLogLevel.Warning,
                    $"Walmart order {record.PurchaseOrderId} was not imported: {record.LastError}", purchaseOrderId: record.PurchaseOrderId);
                result.Skipped++;
                return false;
            }

            if (await AcknowledgeOrderAsync(account, record))
                result.Succeeded++;
            else
                result.Failed++;
            // Every handled path returns false. Only the catch block returns true, which the
            // caller treats as the run having errors.
            return false;
        }
        catch (Exception exception)
        {
            result.Failed++;

            // The record is read again rather than taken from the parameter because a nop order
            // may already have been created before the failure.
            var current = await _walmartOrderService.GetByPurchaseOrderIdAsync(purchaseOrderId);
            // When a nop order exists, the record keeps its order link and only gets LastError,
            // capped at 4000 characters. It is not overwritten with a Failed status and OrderId 0.
            if (current is { OrderId: > 0 })
            {
                current.LastError = CommonHelper.EnsureMaximumLength("Waiting for confirmation: " + exception.Message, 4000);
                await _walmartOrderService.UpdateAsync(current);

                await _logService.LogAsync(account, WalmartLogType.OrderImport, WalmartLogLevel.Error,
                    $"Walmart order {purchaseOrderId} could not be completed and needs attention: {exception.Message}", exception.ToString(), current.OrderId, purchaseOrderId: purchaseOrderId);

                return true;
            }

            // Without a nop order, a Failed record with OrderId 0 is written. RetryImportAsync can
            // delete such a record so a later run imports the order again.
            await SaveOrderRecordAsync(account, current, walmartOrder, WalmartOrderImportStatus.Failed, orderId: 0, WalmartTrackingStatus.NotRequired, exception.Message);

            await _logService.LogAsync(account, WalmartLogType.OrderImport, WalmartLogLevel.Error,
                $"Walmart order {purchaseOrderId} was not imported: {exception.Message}", exception.ToString(), purchaseOrderId: purchaseOrderId);

            return true;
        }
    }

    #endregion
}
