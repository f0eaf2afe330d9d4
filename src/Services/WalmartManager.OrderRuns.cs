/*
 * Runs the Walmart order sync for each account in two passes and provides the manual actions
 * around it. ImportOrdersAsync takes a shared lock, checks the license and calls
 * ImportAccountOrdersAsync for each active importing account. That method first pages through
 * released orders created since a start date to import new ones. It then pages through orders
 * modified since the last sync to update those already imported. LastOrdersSyncUtc advances only
 * when neither pass hit an error and the modified pass reached its last page. RetryImportAsync
 * deletes unimported records so a later run picks those orders up again, and
 * CancelOrderOnWalmartAsync sends a nop cancellation to Walmart for the lines still open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using MelveVo.Plugin.Marketplace.Walmart.Api;
using MelveVo.Plugin.Marketplace.Walmart.Domain;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Orders;
using Nop.Core.Events;
using Nop.Data;
using Nop.Services.Catalog;
using Nop.Services.Customers;
using Nop.Services.Events;
using Nop.Services.Logging;
using Nop.Services.Orders;
using Nop.Services.Shipping;
using Nop.Services.Stores;

namespace MelveVo.Plugin.Marketplace.Walmart.Services
{
    public partial class WalmartManager
    {
        protected virtual async Task ImportAccountOrdersAsync(WalmartAccount account, WalmartRunResult result)
        {
            // The run start, not its finish, becomes the next watermark, so orders modified while
            // this run was paging are read again next time.
            var runStartUtc = DateTime.UtcNow;

            // Neither pass reaches back further than MaxOrdersAge before the run start, whatever
            // dates the account holds.
            var oldest = runStartUtc.Add(-WalmartDefaults.MaxOrdersAge);
            var hadErrors = false;

            //pull new retail orders (createdStartDate)
            var createdStart = account.ImportOrdersFromUtc ?? account.CreatedOnUtc;
            if (createdStart < oldest)
                createdStart = oldest;

            // A null cursor requests the first page. At most MaxOrderPagesPerRun pages are read
            // per pass, so orders beyond that are not seen in this run.
            string cursor = null;
            for (var page = 0; page < WalmartDefaults.MaxOrderPagesPerRun; page++)
            {
                var response = await _walmartHttpClient.GetReleasedOrdersAsync(account, createdStart, cursor);
                // A failed page stops this pass but not the run. The modified pass below still
                // runs, and hadErrors keeps the watermark from moving.
                if (!response.IsSuccess)
                {
                    hadErrors = true;
                    result.Errors.Add($"{account.Name}: {response.Error}");
                    await _logService.LogAsync(account, WalmartLogType.OrderImport, WalmartLogLevel.Error,
                        $"Failed to list new Walmart orders: {response.Error}", response.FormatDetails());

                    break;
                }

                // Orders without a purchase order id are dropped because records are matched by
                // that id.
                var walmartOrders = (response.Data?.List?.Elements?.Order
                                     ?? new List<WalmartOrderDto>()).Where(order =>
                    !string.IsNullOrWhiteSpace(order.PurchaseOrderId)).ToList();

                // Records are fetched once per page for all its orders, then matched below by the
                // trimmed id.
                var records =
                    await _walmartOrderService.GetByPurchaseOrderIdsAsync(
                        walmartOrders.Select(order => order.PurchaseOrderId).ToList());

                //import each retail order
                foreach (var walmartOrder in walmartOrders)
                {
                    records.TryGetValue(walmartOrder.PurchaseOrderId.Trim(), out var record);

                    //not imported on another account
                    if (record != null && record.AccountId != account.Id)
                        continue;

                    // A true result means the order needs attention, which also holds the
                    // watermark back.
                    if (await ImportReleasedOrderAsync(account, walmartOrder, record, result))
                        hadErrors = true;
                }

                // An empty next cursor marks the last page and ends the pass.
                cursor = response.Data?.List?.Meta?.NextCursor;
                if (string.IsNullOrWhiteSpace(cursor))
                    break;
            }

            //update records retrieved/cancelled through others, modified since last sync
            var modifiedStart = (account.LastOrdersSyncUtc ?? createdStart).Add(-WalmartDefaults.OrdersOverlap);
            if (modifiedStart < oldest)
                modifiedStart = oldest;

            cursor = null;
            for (var page = 0; page < WalmartDefaults.MaxOrderPagesPerRun; page++)
            {
                var response = await _walmartHttpClient.GetOrdersAsync(account, modifiedStart, oldest, cursor);
                if (!response.IsSuccess)
                {
                    hadErrors = true;
                    result.Errors.Add($"{account.Name}: {response.Error}");
                    await _logService.LogAsync(account, WalmartLogType.OrderImport, WalmartLogLevel.Error,
                        $"Failed to list modified Walmart orders: {response.Error}", response.FormatDetails());

                    break;
                }

                var walmartOrders = (response.Data?.List?.Elements?.Order
                                     ?? new List<WalmartOrderDto>()).Where(order =>
                    !string.IsNullOrWhiteSpace(order.PurchaseOrderId)).ToList();

                var records =
                    await _walmartOrderService.GetByPurchaseOrderIdsAsync(
                        walmartOrders.Select(order => order.PurchaseOrderId).ToList());

                // Only orders imported on this account with a linked nop order are updated; others
                // on the page are ignored here.
                foreach (var walmartOrder in walmartOrders)
                {
                    //only orders already imported on this account; newly imported orders carry current data
                    if (!records.TryGetValue(walmartOrder.PurchaseOrderId.Trim(), out var record) ||
                        record.AccountId != account.Id || record.ImportStatus != WalmartOrderImportStatus.Imported ||
                        record.OrderId <= 0)
                        continue;

                    // A failure is caught per order, so the remaining orders on the page are still
                    // updated.
                    try
                    {
                        await UpdateImportedOrderAsync(account, record, walmartOrder);
                    }
                    catch (Exception ex)
                    {
                        hadErrors = true;
                        await _logService.LogAsync(account, WalmartLogType.OrderImport, WalmartLogLevel.Error,
                            $"Failed to update Walmart order {record.PurchaseOrderId}: {ex.Message}", ex.ToString(),
                            record.OrderId, 0, record.PurchaseOrderId);
                    }
                }

                cursor = response.Data?.List?.Meta?.NextCursor;
                if (string.IsNullOrWhiteSpace(cursor))
                    break;
            }

            //a cursor left means modified orders remain for the next run
            if (!hadErrors && string.IsNullOrWhiteSpace(cursor))
            {
                // Saving the run start makes the next modified pass begin from here, less the
                // overlap.
                account.LastOrdersSyncUtc = runStartUtc;
                await _accountService.UpdateAccountAsync(account);
            }
        }

        /// <summary>
        /// Only one import runs at a time. Without waitForRun, a busy lock returns IsBusy at once;
        /// with it, the call waits up to ManualRunWait.
        /// </summary>
        public virtual async Task<WalmartRunResult> ImportOrdersAsync(int? accountId = null, bool waitForRun = false)
        {
            var result = new WalmartRunResult();
            if (!await _importLock.WaitAsync(waitForRun ? WalmartDefaults.ManualRunWait : TimeSpan.Zero))
            {
                result.IsBusy = true;
                return result;
            }

            try
            {
                // A license error stops the whole run before any account is read, and the finally
                // block still releases the lock.
                var licenseError = await CheckLicenseAsync();
                if (!string.IsNullOrEmpty(licenseError))
                {
                    result.Errors.Add(licenseError);
                    return result;
                }

                // The predicate keeps only accounts with ImportOrders enabled.
                var accounts = await GetActiveAccountsAsync(accountId, account => account.ImportOrders);
                foreach (var account in accounts)
                {
                    // A failing account is recorded and logged, and the loop moves on to the next
                    // account.
                    try
                    {
                        await ImportAccountOrdersAsync(account, result);
                    }
                    catch (Exception ex)
                    {
                        result.Errors.Add($"{account.Name}: {ex.Message}");
                        await _logService.LogAsync(account, WalmartLogType.OrderImport, WalmartLogLevel.Error,
                            $"Walmart order import failed for account {account.Name}: {ex.Message}", ex.ToString());
                    }
                }
            }
            finally
            {
                _importLock.Release();
            }

            return result;
        }

        /// <summary>
        /// Clears failed orders for re-import; the next scheduled run retries them from Walmart
        /// </summary>
        public virtual async Task<int> RetryImportAsync(IList<int> recordIds)
        {
            // Only records actually deleted are counted. Records linked to a nop order or marked
            // Imported are left alone, so an existing nop order is not imported a second time.
            var queued = 0;
            var records = await _walmartOrderService.GetByIdsAsync(recordIds);
            foreach (var record in records)
            {
                if (record.OrderId > 0 || record.ImportStatus == WalmartOrderImportStatus.Imported)
                    continue;

                // Deleting the record is what queues the retry. With no record, a later run treats
                // the order as new if Walmart lists it again among released orders.
                await _walmartOrderService.DeleteAsync(record);
                queued++;
            }

            return queued;
        }

        /// <summary>
        /// Cancels the Walmart order lines that still require fulfillment for the nopCommerce order
        /// </summary>
        public virtual async Task CancelOrderOnWalmartAsync(Order order)
        {
            // A nop order without a Walmart record was not imported from Walmart and is ignored.
            var record = await _walmartOrderService.GetByOrderIdAsync(order.Id);
            if (record == null)
                return;

            var items = await _walmartOrderService.GetItemsAsync(record.Id);
            // Only lines with open quantity, no cancellation already sent and a Walmart line
            // number are cancelled, so repeated calls do not resend a line.
            var open = items.Where(item =>
                GetOpenQuantity(item) > 0 && !item.CancellationSent && !string.IsNullOrEmpty(item.LineNumber)).ToList();

            //the nopCommerce order is already cancelled
            record.TrackingStatus = WalmartTrackingStatus.NotRequired;
            // Tracking is cleared and saved before any Walmart call, so it stays cleared even when
            // the account cannot cancel or the call fails.
            await _walmartOrderService.UpdateAsync(record);

            if (!open.Any())
                return;

            var account = await _accountService.GetAccountByIdAsync(record.AccountId);
            // Without an account, the CancelOnWalmart setting or credentials, nothing is sent.
            // Staff get an order note and a warning is logged instead.
            if (account == null || !account.CancelOnWalmart || !WalmartAccountService.HasCredentials(account))
            {
                await AddOrderNoteAsync(order.Id,
                    $"An account setting cancels orders on Walmart but Walmart order #{record.PurchaseOrderId} requires a manual seller cancellation in Walmart portal.");
                await _logService.LogAsync(account, WalmartLogType.Cancellation, WalmartLogLevel.Warning,
                    $"Order {order.CustomOrderNumber} was cancelled, but Walmart order {record.PurchaseOrderId} was not cancelled automatically.",
                    null, order.Id, 0, record.PurchaseOrderId);

                return;
            }

            // The license is checked only once a Walmart call is actually due; on failure, the
            // note states that Walmart was not cancelled.
            var licenseError = await CheckLicenseAsync();
            if (!string.IsNullOrEmpty(licenseError))
            {
                await AddOrderNoteAsync(order.Id,
                    $"Walmart cancellation is not available: {licenseError} Walmart order #{record.PurchaseOrderId} was NOT cancelled.");
                return;
            }

            // The account's reason code is used only if it is one of the allowed seller reasons;
            // otherwise the default reason applies.
            var reason = WalmartDefaults.SellerCancellationReasons.Contains(account.CancellationReasonCode)
                ? account.CancellationReasonCode
                : WalmartDefaults.DefaultCancellationReason;

            // Each line carries its open quantity and a reason. Lines the customer asked to cancel
            // use the customer reason, and the rest use the seller reason chosen above.
            var lines = open.Select(item =>
                (item,
                 GetOpenQuantity(item),
                 item.IntentToCancel ? WalmartDefaults.CustomerCancellationReason : reason)).ToList();

            // The line text is built before the call, while the open quantities still reflect what
            // was sent.
            var lineText = FormatLines(open.Select(item => (item, GetOpenQuantity(item))));
            var response = await CancelLinesOnWalmartAsync(account, record, items, lines);
            // On failure only LastError changes, capped at 4000 characters. CancellationRequested
            // and the status stay as they were, and staff are told to cancel manually.
            if (!response.IsSuccess)
            {
                record.LastError = CommonHelper.EnsureMaximumLength($"Cancellation failed: {response.Error}", 4000);
                await _walmartOrderService.UpdateAsync(record);
                await AddOrderNoteAsync(order.Id,
                    $"Walmart order was NOT cancelled on Walmart for:{lineText} {response.Error} You may need to cancel the Walmart order manually!");
                await _logService.LogAsync(account, WalmartLogType.Cancellation, WalmartLogLevel.Error,
                    $"Walmart order {record.PurchaseOrderId} was not cancelled: {response.Error}",
                    response.FormatDetails(),
                    order.Id, 0, record.PurchaseOrderId);

                return;
            }

            // After success the status is recomputed from the items, and the request flag and the
            // last error are cleared.
            record.WalmartStatus = ComputeWalmartStatus(record, items);
            record.CancellationRequested = false;
            record.LastError = null;
            await _walmartOrderService.UpdateAsync(record);

            await AddOrderNoteAsync(order.Id,
                $"Cancelled on Walmart with reason {reason} for:{lineText}");
            await _logService.LogAsync(account, WalmartLogType.Cancellation, WalmartLogLevel.Information,
                $"Walmart order {record.PurchaseOrderId} was cancelled with reason {reason} for:{lineText}",
                response.FormatDetails(), order.Id, 0, record.PurchaseOrderId);

            //the default reason returns the quantity to stock, so the cached listing quantity is stale
            if (string.Equals(reason, WalmartDefaults.DefaultCancellationReason, StringComparison.InvariantCultureIgnoreCase))
            {
                // Clearing LastQuantity on the listings of the cancelled SKUs drops only their
                // cached figures; listings of other SKUs keep theirs.
                var listings = await _listingService.GetListingsBySkusAsync(account.Id,
                    open.Select(item => item.Sku).ToList());
                foreach (var listing in listings)
                {
                    listing.LastQuantity = null;
                    await _listingService.UpdateListingAsync(listing);
                }
            }
        }
    }
}
