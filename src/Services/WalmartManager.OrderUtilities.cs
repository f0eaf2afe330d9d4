/*
 * Helper steps for importing and syncing Walmart orders. They merge Walmart line quantities and
 * statuses into stored order items, find or create the buyer's customer account, convert Walmart
 * addresses, build placeholder products, save the local order record, and send acknowledgements
 * and line cancellations to Walmart. ApplyLineStatesAsync is where Walmart's view of each line is
 * copied onto stored items. AcknowledgeOrderAsync and CancelLinesOnWalmartAsync both pass the
 * order Walmart returns into it after a successful call. State lives in the persisted WalmartOrder
 * and WalmartOrderItem entities, which are saved through the order service as soon as they change.
 */
using MelveVo.Plugin.Marketplace.Walmart.Api;
using MelveVo.Plugin.Marketplace.Walmart.Domain;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Orders;
using Nop.Services.Catalog;
using Nop.Services.Directory;
using Nop.Services.Orders;
using Nop.Services.Security;
using Nop.Services.Shipping;

namespace MelveVo.Plugin.Marketplace.Walmart.Services
{
    /// <summary>
    /// Implements Walmart Marketplace business-process logic.
    /// </summary>
    public partial class WalmartManager
    {
        #region Utilities

        protected static string FormatLines(IEnumerable<(WalmartOrderItem Item, int Quantity)> lines)
        {
            return string.Join(
                "\n",
                lines.Select(pair => $"line {pair.Item.LineNumber}, SKU {pair.Item.Sku}, qty {pair.Quantity}"));
        }

        /// <summary>
        /// Returns the amount decimal, treating null as zero.
        /// </summary>
        protected static decimal ParseAmount(Money? money) => money?.Amount ?? 0m;

        /// <summary>
        /// Calculates the per-unit amount from a Walmart total line charge.
        /// </summary>
        protected static decimal GetUnitAmount(decimal amount, int quantity)
        {
            // Splits the whole-line charge evenly: 30.00 over quantity 3 gives 10.00, while 10.00
            // over 3 gives a repeating decimal that is not rounded here. A quantity of zero throws
            // DivideByZeroException, so callers must pass a positive quantity.
            return amount / quantity;
        }

        /// <summary>
        /// Applies the latest Walmart line quantities and statuses and returns quantities Walmart newly cancelled.
        /// </summary>
        protected virtual async Task<IList<(WalmartOrderItem Item, int Quantity)>> ApplyLineStatesAsync(
            IList<WalmartOrderItem> items,
            WalmartOrderDto? walmartOrder)
        {
            // Collects only increases in the cancelled count, each as the difference between
            // Walmart's figure and the stored one.
            var newlyCancelled = new List<(WalmartOrderItem Item, int Quantity)>();

            // A null order or null line collection leaves the loop empty, so nothing is updated
            // and an empty list is returned.
            foreach (var line in walmartOrder?.OrderLines?.OrderLine ?? new List<OrderLineDto>())
            {
                // GetLineState reduces the Walmart line to the line number, counts, cancel intent
                // and status that are compared and copied below.
                var state = GetLineState(line);
                // Walmart lines are matched to stored items by line number, ignoring case; a
                // Walmart line with no stored item is skipped.
                var item = items.FirstOrDefault(item =>
                    string.Equals(item.LineNumber, state.LineNumber, StringComparison.InvariantCultureIgnoreCase));

                // When the shipped and cancelled counts, cancel intent and status all match the
                // stored values, the line is skipped, so unchanged items are not written back.
                if (item is null ||
                    (item.QuantityShipped == state.QuantityShipped &&
                     item.QuantityCancelled == state.QuantityCancelled &&
                     item.IntentToCancel == state.IntentToCancel &&
                     string.Equals(item.LineStatus, state.LineStatus, StringComparison.InvariantCultureIgnoreCase)))
                {
                    continue;
                }

                // Example: stored cancelled 1 and Walmart reporting 3 adds an entry with quantity
                // 2. A lower Walmart figure adds nothing, but it is still copied onto the item
                // below.
                if (state.QuantityCancelled > item.QuantityCancelled)
                    newlyCancelled.Add((item, state.QuantityCancelled - item.QuantityCancelled));

                item.QuantityShipped = state.QuantityShipped;
                item.QuantityCancelled = state.QuantityCancelled;
                item.IntentToCancel = state.IntentToCancel;
                // The status is cut to 20 characters before being stored.
                item.LineStatus = CommonHelper.EnsureMaximumLength(state.LineStatus, 20);

                // Each changed item is saved on its own as soon as it is updated, so a failure
                // part way through leaves the earlier lines already saved.
                await _walmartOrderService.UpdateItemAsync(item);
            }

            return newlyCancelled;
        }

        /// <summary>
        /// Determines whether an existing customer belongs to the Walmart customer role.
        /// </summary>
        protected virtual async Task<bool> IsWalmartCustomerAsync(Customer customer)
        {
            // Passing false makes the check count the Walmart role even when that role is
            // inactive.
            return await _customerService.IsInCustomerRoleAsync(customer, WalmartDefaults.CustomerRoleSystemName, false);
        }

        /// <summary>
        /// Gets an existing customer or creates a random-password customer with the Walmart role.
        /// </summary>
        protected virtual async Task<Customer> GetOrCreateCustomerAsync(string email, int storeId)
        {
            // A null email throws here. Trimming means addresses that differ only by surrounding
            // whitespace resolve to the same customer.
            email = email.Trim();

            var customer = await _customerService.GetCustomerByEmailAsync(email);

            if (customer is not null)
            {
                // An existing customer without the Walmart role is rejected rather than given the
                // role, so an imported order cannot attach itself to an ordinary store account
                // that shares the buyer's email.
                if (!await IsWalmartCustomerAsync(customer))
                {
                    throw new NopException(
                        $"Customer with email '{email}' exists but is not in the 'Walmart Buyer' role. " +
                        $"To prevent unauthorised role assignment, please remove or rename the existing customer (ID: {customer.Id}) " +
                        $"before importing this Walmart order.");
                }

                // A soft-deleted Walmart buyer is restored and reused instead of creating a second
                // account with the same email.
                if (customer.Deleted)
                {
                    customer.Deleted = false;
                    await _customerService.UpdateCustomerAsync(customer);
                }

                return customer;
            }

            var utcNow = DateTime.UtcNow;

            // The username is set to the trimmed email as well, and the account is marked active
            // and registered in the given store.
            customer = new Customer
            {
                CustomerGuid = Guid.NewGuid(),
                Email = email,
                Username = email,
                VendorId = 0,
                AdminComment = "Created automatically for Walmart order",
                IsTaxExempt = false,
                Active = true,
                CreatedOnUtc = utcNow,
                LastActivityDateUtc = utcNow,
                RegisteredInStoreId = storeId
            };

            // The customer is inserted first so that its generated Id exists for the password and
            // role mappings created next.
            await _customerService.InsertCustomerAsync(customer);

            // The random 12-digit password is not returned; it only gives the new account a stored
            // password record.
            var password = CommonHelper.GenerateRandomDigitCode(12);
            var customerPassword = new CustomerPassword
            {
                CustomerId = customer.Id,
                PasswordFormat = _customerSettings.DefaultPasswordFormat,
                CreatedOnUtc = utcNow
            };

            // The password is stored in the store's default format: as is for Clear, through the
            // encryption service for Encrypted, or hashed with a fresh salt for Hashed. A format
            // not listed here leaves Password unset.
            switch (_customerSettings.DefaultPasswordFormat)
            {
                case PasswordFormat.Clear:
                    customerPassword.Password = password;
                    break;
                case PasswordFormat.Encrypted:
                    customerPassword.Password = _encryptionService.EncryptText(password);
                    break;
                case PasswordFormat.Hashed:
                    var saltKey = _encryptionService.CreateSaltKey(5);
                    customerPassword.PasswordSalt = saltKey;
                    customerPassword.Password = _encryptionService.CreatePasswordHash(
                        password,
                        saltKey,
                        _customerSettings.HashedPasswordFormat);
                    break;
            }

            await _customerService.InsertCustomerPasswordAsync(customerPassword);

            // If the Registered role is missing, this throws after the customer and password are
            // already inserted, which leaves that customer without roles.
            var registeredRole = await _customerService.GetCustomerRoleBySystemNameAsync(
                NopCustomerDefaults.RegisteredRoleName)
                ?? throw new NopException("'Registered' customer role could not be loaded");

            await _customerService.AddCustomerRoleMappingAsync(new CustomerCustomerRoleMapping
            {
                CustomerId = customer.Id,
                CustomerRoleId = registeredRole.Id
            });

            // Removes the Guests mapping if the new customer has one, so the account counts as
            // registered.
            var guestRole = (await _customerService.GetCustomerRolesAsync(customer))
                .FirstOrDefault(role => role.SystemName == NopCustomerDefaults.GuestsRoleName);

            if (guestRole is not null)
                await _customerService.RemoveCustomerRoleMappingAsync(customer, guestRole);

            var walmartRole = await _customerService.GetCustomerRoleBySystemNameAsync(
                WalmartDefaults.CustomerRoleSystemName);

            // The Walmart role is created on first use as an active system role, then mapped to
            // the new customer like the Registered role.
            if (walmartRole is null)
            {
                walmartRole = new CustomerRole
                {
                    Name = WalmartDefaults.CustomerRoleName,
                    Active = true,
                    IsSystemRole = true,
                    SystemName = WalmartDefaults.CustomerRoleSystemName
                };

                await _customerService.InsertCustomerRoleAsync(walmartRole);
            }

            await _customerService.AddCustomerRoleMappingAsync(new CustomerCustomerRoleMapping
            {
                CustomerId = customer.Id,
                CustomerRoleId = walmartRole.Id
            });

            return customer;
        }

        /// <summary>
        /// Converts a Walmart postal address into a nopCommerce address.
        /// </summary>
        protected virtual async Task<Address> PrepareAddressAsync(PostalAddress postalAddress, string email, string phone)
        {
            // The country is looked up by two- or three-letter ISO code, depending on the trimmed
            // length. Any other length, including an empty or missing value, leaves the country
            // unset.
            var countryCode = postalAddress?.Country?.Trim() ?? string.Empty;
            var country = countryCode.Length switch
            {
                2 => await _countryService.GetCountryByTwoLetterIsoCodeAsync(countryCode),
                3 => await _countryService.GetCountryByThreeLetterIsoCodeAsync(countryCode),
                _ => null
            };

            StateProvince? state = null;

            if (!string.IsNullOrWhiteSpace(postalAddress?.State))
            {
                var stateValue = postalAddress.State.Trim();
                // Tries the state value as an abbreviation first, scoped to the country when one
                // was found. If that fails and a country is known, it falls back to a
                // case-insensitive name match among that country's states, hidden ones included.
                state = await _stateProvinceService.GetStateProvinceByAbbreviationAsync(stateValue, country?.Id);
                if (state is null && country is not null)
                {
                    state = (await _stateProvinceService.GetStateProvincesByCountryIdAsync(country.Id, 0, true))
                        .FirstOrDefault(item => item.Name.Equals(stateValue, StringComparison.InvariantCultureIgnoreCase));
                }
            }

            var postalName = postalAddress?.Name?.Trim() ?? string.Empty;
            // The full name is split at its last space: "Mary Ann Smith" gives first name "Mary
            // Ann" and last name "Smith". A single word such as "Cher" becomes the first name,
            // with "Walmart" as the last name.
            var separatorIndex = postalName.LastIndexOf(' ');
            var firstName = separatorIndex > 0 ? postalName[..separatorIndex].Trim() : postalName;
            var lastName = separatorIndex > 0 ? postalName[(separatorIndex + 1)..].Trim() : "Walmart";
            var address1 = postalAddress?.Address1?.Trim();
            var address2 = postalAddress?.Address2?.Trim() ?? string.Empty;

            // When the store has no second street line, address2 is folded into address1: "1 Main
            // St" and "Apt 4" become "1 Main St, Apt 4", and address2 is cleared.
            if (!_addressSettings.StreetAddress2Enabled && !string.IsNullOrEmpty(address2))
            {
                address1 = $"{address1}, {address2}".Trim();
                address2 = string.Empty;
            }

            // Names are cut to 400 characters. The address is returned unsaved, so the caller
            // decides when to insert it.
            return new Address
            {
                FirstName = CommonHelper.EnsureMaximumLength(firstName, 400),
                LastName = CommonHelper.EnsureMaximumLength(lastName, 400),
                Email = email,
                CountryId = country?.Id,
                StateProvinceId = state?.Id,
                City = postalAddress?.City?.Trim(),
                Address1 = address1,
                Address2 = address2,
                ZipPostalCode = postalAddress?.PostalCode?.Trim(),
                PhoneNumber = phone?.Trim(),
                CreatedOnUtc = DateTime.UtcNow
            };
        }

        /// <summary>
        /// Determines whether a product can receive a Walmart order line.
        /// </summary>
        protected static bool IsValidOrderProduct(Product? product)
        {
            // A product qualifies only if it exists, is not deleted and is a simple product; null,
            // deleted products and any other product type are rejected.
            return product is not null && !product.Deleted && product.ProductType == ProductType.SimpleProduct;
        }

        /// <summary>
        /// Creates a hidden simple product that keeps historical orders resolvable after the source product changes.
        /// </summary>
        protected static Product CreateUnpublishedProduct(string sku, string name, decimal price)
        {
            // The product is built but not inserted. It is unpublished, skips inventory tracking,
            // allows quantities from 1 to 10,000 at the given price, and has its SKU and name cut
            // to 400 characters.
            var utcNow = DateTime.UtcNow;

            return new Product
            {
                ProductType = ProductType.SimpleProduct,
                VisibleIndividually = true,
                Sku = CommonHelper.EnsureMaximumLength(sku, 400),
                Name = CommonHelper.EnsureMaximumLength(name, 400),
                Published = false,
                Price = price,
                OrderMinimumQuantity = 1,
                OrderMaximumQuantity = 10_000,
                LowStockActivity = LowStockActivity.Nothing,
                ManageInventoryMethod = ManageInventoryMethod.DontManageStock,
                IsShipEnabled = true,
                CreatedOnUtc = utcNow,
                UpdatedOnUtc = utcNow
            };
        }

        /// <summary>
        /// Saves the local Walmart order record.
        /// </summary>
        protected virtual async Task<WalmartOrder> SaveOrderRecordAsync(
            WalmartAccount account,
            WalmartOrder record,
            WalmartOrderDto walmartOrder,
            WalmartOrderImportStatus importStatus,
            int orderId,
            WalmartTrackingStatus trackingStatus,
            string error)
        {
            var utcNow = DateTime.UtcNow;
            // isNewRecord is captured before record may be replaced, because it decides between
            // insert and update at the end.
            var isNewRecord = record is null;

            if (record is null)
            {
                // A new record gets the account, the trimmed purchase order id and the creation
                // time; later saves do not change these fields.
                record = new WalmartOrder
                {
                    AccountId = account.Id,
                    PurchaseOrderId = walmartOrder.PurchaseOrderId.Trim(),
                    CreatedOnUtc = utcNow
                };
            }

            // The remaining fields are overwritten on every save. Text is trimmed where shown and
            // cut to 50, 20 and 4000 characters to fit its columns.
            record.StoreId = account.StoreId;
            record.OrderId = orderId;
            record.CustomerOrderId = CommonHelper.EnsureMaximumLength(walmartOrder.CustomerOrderId?.Trim(), 50);
            record.MethodCode = CommonHelper.EnsureMaximumLength(walmartOrder.ShippingInfo?.MethodCode?.Trim(), 20);
            // When ParseDate yields null, the date already on the record is kept, so a later
            // response without a date does not erase an earlier one.
            record.OrderDateUtc = walmartOrder.OrderDate.ParseDate() ?? record.OrderDateUtc;
            record.EstimatedShipDateUtc = walmartOrder.ShippingInfo?.EstimatedShipDate.ParseDate() ?? record.EstimatedShipDateUtc;
            record.EstimatedDeliveryDateUtc = walmartOrder.ShippingInfo?.EstimatedDeliveryDate.ParseDate() ?? record.EstimatedDeliveryDateUtc;
            record.ImportStatus = importStatus;
            record.TrackingStatus = trackingStatus;
            record.LastError = CommonHelper.EnsureMaximumLength(error, 4000);
            record.UpdatedOnUtc = utcNow;

            if (isNewRecord)
                await _walmartOrderService.InsertAsync(record);
            else
                await _walmartOrderService.UpdateAsync(record);

            return record;
        }

        /// <summary>
        /// Acknowledges the Walmart order attached to a local record.
        /// </summary>
        protected virtual async Task<bool> AcknowledgeOrderAsync(WalmartAccount account, WalmartOrder record)
        {
            // If Walmart rejects the acknowledgement, the error is stored on the record and logged
            // as a warning, and false is returned with AcknowledgedOnUtc left unset.
            var response = await _walmartHttpClient.AcknowledgeOrderAsync(account, record.PurchaseOrderId);
            if (!response.IsSuccess)
            {
                record.LastError = CommonHelper.EnsureMaximumLength(
                    $"Acknowledge failed: {response.Error}", 4000);
                await _walmartOrderService.UpdateAsync(record);
                await _logService.LogAsync(account, WalmartLogType.OrderImport, WalmartLogLevel.Warning,
                    $"Walmart order {record.PurchaseOrderId} acknowledge rejected: {response.Error}",
                    response.FormatDetails(), record.OrderId, 0, record.PurchaseOrderId);
                return false;
            }

            // Items are reloaded and updated from the returned order before the status is
            // computed, because ComputeWalmartStatus reads those items; the list of newly
            // cancelled quantities is not used here.
            var items = await _walmartOrderService.GetItemsAsync(record.Id);
            await ApplyLineStatesAsync(items, response.Data?.Order);

            record.AcknowledgedOnUtc = DateTime.UtcNow;
            // Success clears any earlier error, including a previous acknowledgement failure.
            record.LastError = null;
            record.WalmartStatus = ComputeWalmartStatus(record, items);
            await _walmartOrderService.UpdateAsync(record);

            await AddOrderNoteAsync(record.OrderId,
                "Walmart Marketplace confirmed this order as In-Progress.");
            await _logService.LogAsync(account, WalmartLogType.OrderImport, WalmartLogLevel.Success,
                $"Walmart order {record.PurchaseOrderId} acknowledged", response.FormatDetails(),
                record.OrderId, 0, record.PurchaseOrderId);
            return true;
        }

        /// <summary>
        /// Submits lines cancelled inside nopCommerce to Walmart.
        /// </summary>
        protected virtual async Task<WalmartResponse<OrderResponse>> CancelLinesOnWalmartAsync(
            WalmartAccount account,
            WalmartOrder record,
            IList<WalmartOrderItem> items,
            IList<(WalmartOrderItem Item, int Quantity, string CancellationReason)> lines)
        {
            // Builds one cancellation line per entry, each marked cancelled with its own reason
            // and its quantity in each units.
            var request = new CancellationRequest();
            foreach (var item in lines)
            {
                var line = new CancellationOrderLine { LineNumber = item.Item.LineNumber };
                line.OrderLineStatuses.OrderLineStatus.Add(new CancellationLineStatus
                {
                    Status = WalmartDefaults.LineStatusCancelled,
                    CancellationReason = item.CancellationReason,
                    StatusQuantity = new StatusQuantity
                    {
                        UnitOfMeasurement = WalmartDefaults.UnitEach,
                        Amount = item.Quantity.FormatQuantity()
                    }
                });
                request.OrderCancellation.OrderLines.OrderLine.Add(line);
            }

            // On failure the response is returned as is and no item is marked, so the same lines
            // can be submitted again.
            var response = await _walmartHttpClient.CancelOrderLinesAsync(account, record.PurchaseOrderId, request);
            if (!response.IsSuccess)
                return response;

            foreach (var item in lines)
            {
                // CancellationSent is set and saved per item only after Walmart accepts the
                // request.
                item.Item.CancellationSent = true;
                await _walmartOrderService.UpdateItemAsync(item.Item);
            }

            // The full item list, not just the cancelled lines, is refreshed from the returned
            // order, so other lines' states are synced too; the newly cancelled result is
            // discarded.
            await ApplyLineStatesAsync(items, response.Data?.Order);
            return response;
        }

        #endregion
    }
}
