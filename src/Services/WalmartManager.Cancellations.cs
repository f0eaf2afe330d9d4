/*
 * Cancels buyer-requested Walmart order lines and mirrors the result on the nop order.
 * HandleCancellationRequestsAsync selects the requested lines, skips the marketplace call when the
 * account does not accept cancellation requests, and sends the rest through
 * CancelLinesOnWalmartAsync. After a successful call it writes order notes and logs, then hands
 * off to CancelNopOrderAsync only if no other line has open quantity. Both methods save the shared
 * WalmartOrder record through _walmartOrderService whenever they change it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveVo.Plugin.Marketplace.Walmart.Api;
using MelveVo.Plugin.Marketplace.Walmart.Domain;
using Nop.Core;
using Nop.Core.Domain.Shipping;
using Nop.Services.Catalog;
using Nop.Services.Common;
using Nop.Services.Customers;
using Nop.Services.Orders;

namespace MelveVo.Plugin.Marketplace.Walmart.Services;

public partial class WalmartManager
{
    protected virtual async Task CancelNopOrderAsync(WalmartAccount account, WalmartOrder record, Nop.Core.Domain.Orders.Order order)
    {
        // The record is marked NotRequired and saved before the status check, so it is updated
        // even when the nop order is already cancelled.
        record.TrackingStatus = WalmartTrackingStatus.NotRequired;
        await _walmartOrderService.UpdateAsync(record);

        // An already cancelled nop order gets no note and no log entry.
        if (order.OrderStatus == Nop.Core.Domain.Orders.OrderStatus.Cancelled)
            return;

        switch (order.ShippingStatus)
        {
            // Only orders with nothing shipped are cancelled in nop.
            case ShippingStatus.ShippingNotRequired:
            case ShippingStatus.NotYetShipped:
                try
                {
                    await _orderProcessingService.CancelOrderAsync(order, true);
                    await AddOrderNoteAsync(order.Id, "Order cancelled on Walmart");
                    await _logService.LogAsync(account, WalmartLogType.Cancellation, WalmartLogLevel.Information,
                        $"Walmart order {record.PurchaseOrderId} cancelled - Nop order {order.CustomOrderNumber} cancelled too",
                        orderId: order.Id, purchaseOrderId: record.PurchaseOrderId);
                }
                catch (Exception exception)
                {
                    // The exception is caught, so a failed nop cancellation never stops the
                    // caller; it only leaves a note and a warning log.
                    await AddOrderNoteAsync(order.Id, $"Failed to cancel order on Walmart: {exception.Message}");
                    await _logService.LogAsync(account, WalmartLogType.Cancellation, WalmartLogLevel.Warning,
                        $"Walmart order {record.PurchaseOrderId} / Nop order {order.CustomOrderNumber}: failed to cancel the Nop order: {exception.Message}",
                        exception.ToString(), order.Id, purchaseOrderId: record.PurchaseOrderId);
                }

                break;
            // Any other shipping status leaves the nop order untouched and asks for manual
            // follow-up.
            default:
                await AddOrderNoteAsync(order.Id, "Order fully cancelled on Walmart, but it has been shipped or delivered - manual follow-up required");
                await _logService.LogAsync(account, WalmartLogType.Cancellation, WalmartLogLevel.Warning,
                    $"Walmart order {record.PurchaseOrderId} / Nop order {order.CustomOrderNumber} cancelled on the marketplace but the Nop order was already shipped",
                    orderId: order.Id, purchaseOrderId: record.PurchaseOrderId);
                break;
        }
    }

    /// <summary>
    /// Cancels the open, requested lines on the marketplace and handles the nop side.
    /// </summary>
    protected virtual async Task HandleCancellationRequestsAsync(WalmartAccount account, WalmartOrder record,
        IList<WalmartOrderItem> items, Nop.Core.Domain.Orders.Order order, bool wasRequested)
    {
        // A line qualifies only if the buyer intends to cancel it, it still has open quantity, it
        // was not already sent, and it has a line number. For example, a line with open quantity 2
        // and CancellationSent false qualifies, but the same line with CancellationSent true does
        // not.
        var requested = items.Where(item => item.IntentToCancel && GetOpenQuantity(item) > 0
            && !item.CancellationSent && !string.IsNullOrEmpty(item.LineNumber)).ToList();
        if (!requested.Any())
            return;

        var summary = FormatLines(requested.Select(item => (item, GetOpenQuantity(item))));

        //automatic cancellation is disabled for this account
        if (!account.AcceptCancellationRequests)
        {
            // When wasRequested is true nothing is written, so the note and warning below appear
            // only when it is false.
            if (wasRequested)
                return;

            await AddOrderNoteAsync(record.OrderId, $"Cancellation requested by the buyer for {summary}, but cancellation on Walmart is disabled");
            await _logService.LogAsync(account, WalmartLogType.Cancellation, WalmartLogLevel.Warning,
                $"Cancellation requested by the buyer for {summary} of Walmart order {record.PurchaseOrderId}",
                orderId: record.OrderId, purchaseOrderId: record.PurchaseOrderId);
            return;
        }

        // This is computed before the Walmart call from current quantities. For example, with one
        // requested line open 2 and another line open 1, otherOpen is true, so the nop order stays
        // active.
        var otherOpen = items.Any(item => !requested.Contains(item) && GetOpenQuantity(item) > 0);
        // Each requested line is sent with its whole open quantity and the customer cancellation
        // reason, and the full item list is passed alongside.
        var response = await CancelLinesOnWalmartAsync(account, record, items,
            requested.Select(item => (item, GetOpenQuantity(item), WalmartDefaults.CustomerCancellationReason)).ToList());

        if (!response.IsSuccess)
        {
            // The error is prefixed with "Cancel:" and limited to 4000 characters before being
            // stored on the record.
            record.LastError = CommonHelper.EnsureMaximumLength($"Cancel: {response.Error}", 4000);
            await _walmartOrderService.UpdateAsync(record);

            await AddOrderNoteAsync(record.OrderId, $"Cancellation of {summary} failed on Walmart: {response.Error} - the lines remain open and must be cancelled manually");
            await _logService.LogAsync(account, WalmartLogType.Cancellation, WalmartLogLevel.Error,
                $"Cancellation of {summary} of Walmart order {record.PurchaseOrderId} failed: {response.Error}",
                response.FormatDetails(), record.OrderId, purchaseOrderId: record.PurchaseOrderId);
            return;
        }

        // Each cancelled line gets its own note.
        foreach (var item in requested)
            await AddOrderNoteAsync(record.OrderId, $"Line {item.LineNumber} ({item.Sku}) cancelled on Walmart");

        // Notes here use record.OrderId, so a missing or deleted nop order still receives the
        // "rest unaffected" note instead of being cancelled.
        await _logService.LogAsync(account, WalmartLogType.Cancellation, WalmartLogLevel.Information,
            $"Cancellation of {summary} of Walmart order {record.PurchaseOrderId} succeeded",
            response.FormatDetails(), record.OrderId, purchaseOrderId: record.PurchaseOrderId);

        //cancel the nop order only when nothing is left to fulfil
        if (!otherOpen && order != null && !order.Deleted)
            await CancelNopOrderAsync(account, record, order);
        else
            await AddOrderNoteAsync(record.OrderId, $"Lines {summary} cancelled on Walmart - the rest of the order is unaffected");
    }
}
