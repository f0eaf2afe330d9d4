/*
 * Runs the tracking upload, either in batches across the active accounts or for records chosen by
 * ID. Both entry points take the same static semaphore, so only one tracking upload runs at a time
 * within the process. Each calls SendOrderTrackingAsync per record and counts the outcome in a
 * WalmartRunResult. A failing record or account is logged and counted without stopping the others.
 * Small shared helpers for listing keys, product support and address PII scrubbing sit alongside.
 */
using System.Collections.Concurrent;
using System.Text.Json;
using System.Threading;
using MelveVo.Plugin.Marketplace.Walmart.Domain;
using Microsoft.AspNetCore.Http;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Shipping;
using Nop.Core.Domain.Stores;
using Nop.Services.Common;
using Nop.Services.Configuration;
using Nop.Services.Catalog;
using Nop.Services.Directory;
using Nop.Services.Localization;
using Nop.Services.Orders;
using Nop.Services.Shipping;

namespace MelveVo.Plugin.Marketplace.Walmart.Services;

#pragma warning disable CS1591
public partial class WalmartManager
{
    /// <summary>
    /// These locks are static, so every WalmartManager instance in the process shares them; a
    /// capacity of one lets only one run of each kind proceed at a time.
    /// </summary>
    private static readonly SemaphoreSlim _importLock = new(1, 1);
    private static readonly SemaphoreSlim _listingLock = new(1, 1);
    private static readonly SemaphoreSlim _priceQuantityLock = new(1, 1);
    /// <summary>
    /// A process-wide, thread-safe map from an int key to a UTC time.
    /// </summary>
    private static readonly ConcurrentDictionary<int, DateTime> _priceAlertLoggedUtc = new();
    private static readonly SemaphoreSlim _trackingLock = new(1, 1);

    public virtual async Task<WalmartRunResult> SendTrackingAsync(int? accountId = null, bool waitForRun = false)
    {
        var result = new WalmartRunResult();
        // Scheduled runs give up at once when another run holds the lock, while waitForRun waits
        // up to ManualRunWait. In either case IsBusy reports that no work was done.
        if (!await _trackingLock.WaitAsync(waitForRun ? WalmartDefaults.ManualRunWait : TimeSpan.Zero))
        {
            result.IsBusy = true;
            return result;
        }

        try
        {
            // The licence check runs inside the lock, and the finally block still releases the
            // lock on this early return.
            var licenseError = await CheckLicenseAsync();
            if (!string.IsNullOrEmpty(licenseError))
            {
                result.Errors.Add(licenseError);
                return result;
            }

            // Only accounts with UploadTracking enabled are used, optionally narrowed to a single
            // account.
            var accounts = await GetActiveAccountsAsync(accountId, account => account.UploadTracking);
            foreach (var account in accounts)
            {
                try
                {
                    // Loads the records due at the current time, at most TrackingBatchSize per
                    // account.
                    var records = await _walmartOrderService.GetOrdersForTrackingAsync(
                        account.Id, DateTime.UtcNow, WalmartDefaults.TrackingBatchSize);
                    foreach (var record in records)
                    {
                        result.Processed++;
                        try
                        {
                            var (shipped, error) = await SendOrderTrackingAsync(account, record);
                            // An error counts as Failed and a sent shipment as Succeeded. Anything
                            // else counts as Skipped, such as an unacknowledged order or no new
                            // tracking.
                            if (!string.IsNullOrEmpty(error))
                                result.Failed++;
                            else if (shipped > 0)
                                result.Succeeded++;
                            else
                                result.Skipped++;
                        }
                        catch (Exception ex)
                        {
                            // A record that throws is passed to FailTrackingAsync and logged, and
                            // the loop moves on to the next record.
                            result.Failed++;
                            await FailTrackingAsync(record, ex.Message);
                            await _logService.LogAsync(account, WalmartLogType.Tracking, WalmartLogLevel.Error,
                                $"تعذر إرسال تتبع أمر Walmart {record.PurchaseOrderId}: {ex.Message}",
                                ex.ToString(), record.OrderId, 0, record.PurchaseOrderId);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An account-level failure, such as loading its records, is added to Errors so
                    // the other accounts still run.
                    result.Errors.Add($"{account.Name}: {ex.Message}");
                    await _logService.LogAsync(account, WalmartLogType.Tracking, WalmartLogLevel.Error,
                        $"تعذر إرسال تتبع حساب Walmart {account.Name}: {ex.Message}", ex.ToString(), 0, 0, null);
                }
            }
        }
        finally
        {
            _trackingLock.Release();
        }

        return result;
    }

    public virtual async Task<WalmartRunResult> SendTrackingNowAsync(IList<int> recordIds)
    {
        var result = new WalmartRunResult();
        // Unlike the scheduled run, the licence check here happens before the lock is taken.
        var licenseError = await CheckLicenseAsync();
        if (!string.IsNullOrEmpty(licenseError))
        {
            result.Errors.Add(licenseError);
            return result;
        }

        var records = await _walmartOrderService.GetByIdsAsync(recordIds);
        // A record is eligible only if it is linked to a store order and is not NotReady, and at
        // most MaxRowsPerAdminRequest records are taken.
        var eligible = records.Where(record => record.OrderId > 0 && record.TrackingStatus != WalmartTrackingStatus.NotReady).Take(WalmartDefaults.MaxRowsPerAdminRequest).ToList();
        // Skipped covers unknown IDs, ineligible records and records over the cap. For example, 10
        // IDs with 8 found, 6 eligible and a cap of 5 give Skipped = 5.
        result.Skipped = recordIds.Count - eligible.Count;

        // Manual requests wait up to ManualRunWait. If the lock stays busy, Skipped is already
        // filled in.
        if (!await _trackingLock.WaitAsync(WalmartDefaults.ManualRunWait))
        {
            result.IsBusy = true;
            return result;
        }

        try
        {
            // Active accounts are loaded without filters; records belonging to any other account
            // are skipped below.
            var accounts = (await GetActiveAccountsAsync(null, null)).ToDictionary(account => account.Id);
            foreach (var record in eligible)
            {
                if (!accounts.TryGetValue(record.AccountId, out var account))
                {
                    result.Skipped++;
                    continue;
                }

                result.Processed++;
                // Clears the attempt counter on the record object before sending, so a manual send
                // does not count toward earlier failures.
                record.TrackingAttempts = 0;
                try
                {
                    var (shipped, error) = await SendOrderTrackingAsync(account, record);
                    if (!string.IsNullOrEmpty(error))
                    {
                        result.Failed++;
                        result.Errors.Add($"{record.PurchaseOrderId}: {error}");
                    }
                    else if (shipped > 0)
                    {
                        result.Succeeded++;
                    }
                    else
                    {
                        result.Skipped++;
                    }
                }
                catch (Exception ex)
                {
                    result.Failed++;
                    result.Errors.Add($"{record.PurchaseOrderId}: {ex.Message}");
                    await FailTrackingAsync(record, ex.Message);
                }
            }
        }
        finally
        {
            _trackingLock.Release();
        }

        return result;
    }

    internal static string BuildListingKey(WalmartListing listing)
    {
        // ProductId 42 with CombinationId 7 gives "42:7"; a CombinationId of 0 or less gives "42".
        return $"{listing.ProductId}{(listing.CombinationId > 0 ? $":{listing.CombinationId}" : string.Empty)}";
    }

    internal static bool IsSupportedWalmartProduct(Product product)
    {
        // A null product fails the pattern and returns false, as does a deleted product or any
        // type other than simple.
        return product is { Deleted: false, ProductType: ProductType.SimpleProduct };
    }

    private async Task ApplyWalmartPiiRetentionAsync(int? addressId)
    {
        // A null or non-positive address ID does nothing.
        var address = addressId > 0 ? await _addressService.GetAddressByIdAsync(addressId.Value) : null;
        if (address is null)
            return;

        // Names and the first street line are overwritten with placeholder text and the optional
        // contact fields are cleared; fields such as city and country are left as they are.
        address.FirstName = WalmartDefaults.PiiRemovedText;
        address.LastName = WalmartDefaults.PiiRemovedText;
        address.Address1 = WalmartDefaults.PiiRemovedText;
        address.Address2 = null;
        address.Company = null;
        address.PhoneNumber = null;
        address.FaxNumber = null;
        await _addressService.UpdateAddressAsync(address);
    }

    /// <summary>
    /// A snapshot of one Walmart order line's quantities, cancellation flag and status.
    /// </summary>
    protected record WalmartLineState(string LineNumber, int Quantity, int QuantityShipped, int QuantityCancelled, bool IntentToCancel, string LineStatus);
}
#pragma warning restore CS1591
