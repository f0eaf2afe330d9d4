/*
 * Builds a nop order from one Walmart purchase order and records the link in a WalmartOrder row.
 * Lines are first reduced to quantities with GetLineState. If none has open quantity the record is
 * saved as Skipped, and if any open line cannot be matched to a product it is saved as Error
 * before any address or order is written. Otherwise the method picks a customer, converts USD
 * charges into the primary store currency, and writes the addresses, the order, its items and the
 * inventory changes. It then stores one WalmartOrderItem per Walmart line, computes the Walmart
 * status and publishes order events last.
 */
using System.Globalization;
using MelveVo.Plugin.Marketplace.Walmart.Api;
using MelveVo.Plugin.Marketplace.Walmart.Domain;
using Newtonsoft.Json;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Payments;
using Nop.Core.Domain.Shipping;
using Nop.Core.Domain.Stores;
using Nop.Services.Catalog;
using Nop.Services.Common;
using Nop.Services.Customers;
using Nop.Services.Directory;
using Nop.Services.Events;
using Nop.Services.Logging;
using Nop.Services.Orders;

namespace MelveVo.Plugin.Marketplace.Walmart.Services;

public partial class WalmartManager
{
    #region Methods

    #region Create nop order

    public async Task<WalmartOrder> CreateNopOrderAsync(WalmartAccount account,
        WalmartOrder record,
        WalmartOrderDto walmartOrder)
    {
        // PurchaseOrderId is trimmed without a null check, so it must be present.
        var purchaseOrderId = walmartOrder.PurchaseOrderId.Trim();
        var orderLines = walmartOrder.OrderLines?.OrderLine ?? [];

        // Each line keeps its parsed state. Lines that are fully cancelled are kept aside and
        // stored later without a nop item.
        var lineStates = orderLines.Select(line => (Line: line, State: GetLineState(line))).ToList();

        var processableLines = lineStates.Where(line => line.State.Quantity - line.State.QuantityCancelled > 0)
            .ToList();

        // With no open line no nop order is created; the record is stored as Skipped with order id
        // 0 and no tracking needed.
        if (!processableLines.Any())
        {
            return await SaveOrderRecordAsync(account, record, walmartOrder, WalmartOrderImportStatus.Skipped, 0,
                WalmartTrackingStatus.NotRequired, "");
        }

        var resolvedLines = new List<(OrderLineDto Line, WalmartLineState State, Product Product, ProductAttributeCombination?)>();
        // Every open line is resolved before any write. One unmapped line therefore fails the
        // whole order with an Error record and leaves no partial nop order.
        foreach (var entry in processableLines)
        {
            var (line, state) = entry;
            var (product, combination) = await ResolveOrderLineProductAsync(account, line);
            if (product == null)
                return await SaveOrderRecordAsync(account, record, walmartOrder, WalmartOrderImportStatus.Error, 0,
                    WalmartTrackingStatus.NotRequired,
                    $"Walmart order {line.Item?.Sku} '{line.Item?.ProductName}' is not mapped or nop product was not found");

            resolvedLines.Add((line, state, product, combination));
        }

        // The account's virtual customer email, or the default one, is used when the account puts
        // all orders on one customer or when the order carries no email.
        var virtualCustomerEmail = string.IsNullOrWhiteSpace(account.VirtualCustomerEmail)
            ? WalmartDefaults.DefaultVirtualCustomerEmail
            : account.VirtualCustomerEmail.Trim();
        string? customerEmail = walmartOrder.CustomerEmailId?.Trim();
        var customerEmailToUse = account.UseOneCustomerForAllOrders || string.IsNullOrEmpty(customerEmail)
            ? virtualCustomerEmail
            : customerEmail!;
        // A buyer email already owned by a customer that IsWalmartCustomerAsync rejects is swapped
        // for the virtual email, so the order is not attached to that existing customer.
        if (!string.Equals(customerEmailToUse, virtualCustomerEmail, StringComparison.InvariantCultureIgnoreCase))
        {
            var marketplaceCustomer = await _customerService.GetCustomerByEmailAsync(customerEmailToUse);
            if (marketplaceCustomer != null && !await IsWalmartCustomerAsync(marketplaceCustomer))
                customerEmailToUse = virtualCustomerEmail;
        }

        var customer = await GetOrCreateCustomerAsync(customerEmailToUse, account.StoreId);
        var store = await _storeService.GetStoreByIdAsync(account.StoreId);
        var primaryCurrency = await _currencyService.GetCurrencyByIdAsync(_currencySettings.PrimaryStoreCurrencyId);
        // A missing or zero-rate primary currency stops the import with an exception before
        // addresses and the order are written; the rate is a divisor in CurrencyRate below.
        if (primaryCurrency == null || primaryCurrency.Rate == decimal.Zero)
            throw new NopException("Primary store currency is required to calculate Walmart order totals");
        var usdCurrency = await _currencyService.GetCurrencyByCodeAsync(WalmartDefaults.CurrencyCode);
        // Conversion happens only when a USD currency exists and is not the primary one. If no USD
        // currency exists, amounts pass through 1:1 and the order note says so.
        var convert = usdCurrency != null && usdCurrency.Id != primaryCurrency.Id;

        // Marketplace amounts are in USD; nop's order prices use the primary store currency.
        var convertMoney = async (decimal amount) => convert
            ? await _currencyService.ConvertCurrencyAsync(amount, usdCurrency!, primaryCurrency)
            : amount;

        var calculatedLines = new List<(OrderLineDto Line, WalmartLineState State, Product Product, ProductAttributeCombination?, int Quantity, decimal UnitPrice, decimal UnitTax, (decimal Discount, decimal DiscountTax) Amounts)>();
        var totalProductPrice = decimal.Zero;
        var totalProductTax = decimal.Zero;
        var totalShipping = decimal.Zero;
        var totalShippingTax = decimal.Zero;
        var totalDiscount = decimal.Zero;
        var totalDiscountTax = decimal.Zero;
        foreach (var (line, state, product, combination) in resolvedLines)
        {
            // The imported quantity excludes cancelled units. Unit price, tax and discounts are
            // derived with GetUnitAmount from the charge and the full line quantity, then
            // multiplied by the imported quantity.
            var quantity = state.Quantity - state.QuantityCancelled;
            // Only the first charge that is product-typed and named as the item price sets the
            // unit price and tax.
            var itemCharge = (line.Charges?.Charge ?? []).FirstOrDefault(charge =>
                string.Equals(charge.ChargeType, WalmartDefaults.ChargeTypeProduct, StringComparison.InvariantCultureIgnoreCase)
                && string.Equals(charge.ChargeName, WalmartDefaults.ChargeNameItemPrice, StringComparison.InvariantCultureIgnoreCase));
            var unitPrice = GetUnitAmount(ParseAmount(itemCharge?.ChargeAmount), state.Quantity);
            var unitTax = GetUnitAmount(ParseAmount(itemCharge?.Tax?.TaxAmount), state.Quantity);
            // Subscription discount charges are taken as absolute values, so a negative charge
            // amount still reduces the total.
            var lineDiscounts = (line.Charges?.Charge ?? []).Where(charge => string.Equals(charge.ChargeName, WalmartDefaults.ChargeNameSubscriptionDiscount, StringComparison.InvariantCultureIgnoreCase)).ToList();
            var discount = lineDiscounts.Sum(charge => Math.Abs(GetUnitAmount(ParseAmount(charge.ChargeAmount), state.Quantity))) * quantity;
            var discountTax = lineDiscounts.Sum(charge => Math.Abs(GetUnitAmount(ParseAmount(charge.Tax?.TaxAmount), state.Quantity))) * quantity;

            // Shipping charges are added in full, not per unit and not scaled by the imported
            // quantity.
            foreach (var charge in (line.Charges?.Charge ?? []).Where(charge => string.Equals(charge.ChargeType, WalmartDefaults.ChargeTypeShipping, StringComparison.InvariantCultureIgnoreCase)))
            {
                totalShipping += ParseAmount(charge.ChargeAmount);
                totalShippingTax += ParseAmount(charge.Tax?.TaxAmount);
            }

            totalProductPrice += unitPrice * quantity;
            totalProductTax += unitTax * quantity;
            totalDiscount += discount;
            totalDiscountTax += discountTax;
            calculatedLines.Add((line, state, product, combination, quantity, unitPrice, unitTax, (discount, discountTax)));
        }

        // Worked example: price 20, tax 2, shipping 5 with tax 0.5, discount 3 with tax 0.3. This
        // gives a tax of 2 + 0.5 − 0.3 = 2.2 and a total of 20 + 5 + 2.2 − 3 = 24.2, both in USD
        // before conversion.
        var orderTax = totalProductTax + totalShippingTax - totalDiscountTax;
        var orderTotal = totalProductPrice + totalShipping + orderTax - totalDiscount;

        // Shipping and billing are two separate address rows built from the same Walmart shipping
        // address.
        var orderAddress = await PrepareAddressAsync(walmartOrder.ShippingInfo?.PostalAddress,
            customer.Email, walmartOrder.ShippingInfo?.Phone);
        await _addressService.InsertAddressAsync(orderAddress);

        var billingAddress = await PrepareAddressAsync(walmartOrder.ShippingInfo?.PostalAddress,
            customer.Email, walmartOrder.ShippingInfo?.Phone);
        await _addressService.InsertAddressAsync(billingAddress);

        // Uses the store's first language, else any language, else stops the import.
        var language = (await _languageService.GetAllLanguagesAsync(storeId: account.StoreId)).FirstOrDefault()
            ?? (await _languageService.GetAllLanguagesAsync()).FirstOrDefault()
            ?? throw new NopException("Language is required before Walmart orders can be imported");
        // The order date falls back to now when Walmart's date cannot be parsed; it serves as both
        // the created and the paid date.
        var orderDate = ApiConverter.ParseDate(walmartOrder.OrderDate) ?? DateTime.UtcNow;

        var shippingMethodCode = walmartOrder.ShippingInfo?.MethodCode?.Trim();
        var shippingMethod = string.IsNullOrEmpty(shippingMethodCode)
            ? WalmartDefaults.ShippingMethodPrefix
            : $"{WalmartDefaults.ShippingMethodPrefix}: {shippingMethodCode}";
        // The order is Complete only when every open line is covered by shipped plus cancelled
        // units and at least one unit has shipped. Otherwise any shipped unit gives partially
        // shipped, and both non-complete cases wait for shipment tracking.
        var isShipped = processableLines.All(line => line.State.QuantityShipped + line.State.QuantityCancelled >= line.State.Quantity)
            && processableLines.Sum(line => line.State.QuantityShipped) > 0;
        var hasShippedLines = processableLines.Any(line => line.State.QuantityShipped > 0);
        var (orderStatus, shippingStatus, trackingStatus) = isShipped
            ? (OrderStatus.Complete, ShippingStatus.Shipped, WalmartTrackingStatus.NotRequired)
            : hasShippedLines
                ? (OrderStatus.Processing, ShippingStatus.PartiallyShipped, WalmartTrackingStatus.WaitingForShipment)
                : (OrderStatus.Processing, ShippingStatus.NotYetShipped, WalmartTrackingStatus.WaitingForShipment);

        // Each total is converted to the primary currency on its own. CurrencyRate is the USD rate
        // over the primary rate (1.1 / 1 = 1.1), or 1 when no positive USD rate exists. The order
        // is stored as paid on the order date.
        var order = new Order
        {
            StoreId = account.StoreId,
            OrderGuid = Guid.NewGuid(),
            CustomerId = customer.Id,
            CustomerLanguageId = language.Id,
            CustomerTaxDisplayType = _taxSettings.TaxDisplayType,
            CustomerIp = "127.0.0.1",
            OrderSubtotalInclTax = await convertMoney(totalProductPrice + totalProductTax),
            OrderSubtotalExclTax = await convertMoney(totalProductPrice),
            OrderSubTotalDiscountInclTax = decimal.Zero,
            OrderSubTotalDiscountExclTax = decimal.Zero,
            OrderShippingInclTax = await convertMoney(totalShipping + totalShippingTax),
            OrderShippingExclTax = await convertMoney(totalShipping),
            PaymentMethodAdditionalFeeInclTax = decimal.Zero,
            PaymentMethodAdditionalFeeExclTax = decimal.Zero,
            TaxRates = string.Empty,
            OrderTax = await convertMoney(orderTax),
            OrderTotal = await convertMoney(orderTotal),
            RefundedAmount = decimal.Zero,
            OrderDiscount = await convertMoney(totalDiscount),
            CheckoutAttributeDescription = string.Empty,
            CheckoutAttributesXml = string.Empty,
            CustomerCurrencyCode = WalmartDefaults.CurrencyCode,
            CurrencyRate = usdCurrency != null && usdCurrency.Rate > decimal.Zero
                ? usdCurrency.Rate / primaryCurrency.Rate
                : decimal.One,
            AffiliateId = 0,
            OrderStatus = orderStatus,
            AllowStoringCreditCardNumber = false,
            CardType = string.Empty,
            CardName = string.Empty,
            CardNumber = string.Empty,
            MaskedCreditCardNumber = string.Empty,
            CardCvv2 = string.Empty,
            CardExpirationMonth = string.Empty,
            CardExpirationYear = string.Empty,
            PaymentMethodSystemName = WalmartDefaults.PaymentMethodSystemName,
            PaymentStatus = PaymentStatus.Paid,
            PaidDateUtc = orderDate,
            BillingAddressId = billingAddress.Id,
            ShippingAddressId = orderAddress.Id,
            ShippingStatus = shippingStatus,
            ShippingMethod = shippingMethod,
            PickupInStore = false,
            ShippingRateComputationMethodSystemName = WalmartDefaults.ShippingRateComputationMethodSystemName,
            CustomValuesXml = null,
            VatNumber = string.Empty,
            CreatedOnUtc = orderDate,
            CustomOrderNumber = string.Empty
        };
        await _orderService.InsertOrderAsync(order);
        // The record is saved with the new order id. The custom number is generated only after the
        // insert has given the order its id, and the returned record supplies the estimated dates
        // quoted in the note.
        record = await SaveOrderRecordAsync(account, record, walmartOrder, WalmartOrderImportStatus.Imported, order.Id, trackingStatus, null);

        order.CustomOrderNumber = _customNumberFormatter.GenerateOrderCustomNumber(order);
        await _orderService.UpdateOrderAsync(order);
        await AddOrderNoteAsync(order.Id,
            $"Walmart order {purchaseOrderId} {walmartOrder.CustomerOrderId} {shippingMethodCode} created by walmart import - shipped {record.EstimatedShipDateUtc?.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture) ?? "none"} delivered {record.EstimatedDeliveryDateUtc?.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture) ?? "none"}"
            + (usdCurrency == null ? $" primary currency {WalmartDefaults.CurrencyCode} conversion rate was not set, applied 1:1" : ""));

        // Create order items
        var orderItems = new List<WalmartOrderItem>();
        foreach (var (line, state, product, combination, quantity, unitPrice, unitTax, amounts) in calculatedLines)
        {
            // Only combinations carry attribute XML, so simple products get an empty description
            // and null XML.
            string? attributesXml = combination?.AttributesXml;
            var attributeDescription = string.IsNullOrEmpty(attributesXml)
                ? string.Empty
                : await _productAttributeFormatter.FormatAttributesAsync(product, attributesXml, customer, store);

            var orderItem = new OrderItem
            {
                OrderItemGuid = Guid.NewGuid(),
                OrderId = order.Id,
                ProductId = product.Id,
                UnitPriceInclTax = await convertMoney(unitPrice + unitTax),
                UnitPriceExclTax = await convertMoney(unitPrice),
                PriceInclTax = await convertMoney((unitPrice + unitTax) * quantity),
                PriceExclTax = await convertMoney(unitPrice * quantity),
                OriginalProductCost = product.ProductCost,
                AttributeDescription = attributeDescription,
                AttributesXml = attributesXml,
                Quantity = quantity,
                DiscountAmountInclTax = await convertMoney(amounts.Discount + amounts.DiscountTax),
                DiscountAmountExclTax = await convertMoney(amounts.Discount),
                DownloadCount = 0,
                IsDownloadActivated = false,
                LicenseDownloadId = 0,
                ItemWeight = product.Weight,
                RentalStartDateUtc = null,
                RentalEndDateUtc = null
            };
            await _orderService.InsertOrderItemAsync(orderItem);

            // The Walmart line keeps its full quantities, including cancelled units, and starts
            // with nothing sent, which GetOpenQuantity reads later.
            orderItems.Add(new WalmartOrderItem
            {
                WalmartOrderId = record.Id,
                LineNumber = CommonHelper.EnsureMaximumLength(state.LineNumber, 10),
                OrderItemId = orderItem.Id,
                Sku = CommonHelper.EnsureMaximumLength(line.Item?.Sku?.Trim(), WalmartDefaults.MaxSkuLength),
                Quantity = state.Quantity,
                QuantityShipped = state.QuantityShipped,
                QuantityCancelled = state.QuantityCancelled,
                QuantitySent = 0,
                IntentToCancel = state.IntentToCancel,
                LineStatus = CommonHelper.EnsureMaximumLength(state.LineStatus, 20)
            });

            // Stock drops only by the imported quantity, never by cancelled units.
            await _productService.AdjustInventoryAsync(product, -quantity, attributesXml ?? string.Empty, $"Walmart order {purchaseOrderId}");
        }

        // Keep the lines that were not imported as well
        foreach (var (line, state) in lineStates.Where(line => line.State.Quantity - line.State.QuantityCancelled <= 0))
        {
            orderItems.Add(new WalmartOrderItem
            {
                WalmartOrderId = record.Id,
                LineNumber = CommonHelper.EnsureMaximumLength(state.LineNumber, 10),
                OrderItemId = 0,
                Sku = CommonHelper.EnsureMaximumLength(line.Item?.Sku?.Trim(), WalmartDefaults.MaxSkuLength),
                Quantity = state.Quantity,
                QuantityShipped = state.QuantityShipped,
                QuantityCancelled = state.QuantityCancelled,
                IntentToCancel = state.IntentToCancel,
                LineStatus = CommonHelper.EnsureMaximumLength(state.LineStatus, 20)
            });
        }

        // Walmart items are inserted only after all nop items exist, and they feed the status
        // computation below.
        foreach (var item in orderItems)
            await _walmartOrderService.InsertItemAsync(item);

        // Status and the cancellation request are computed over all lines. A cancellation request
        // needs a line flagged for cancel that still has open quantity.
        record.WalmartStatus = ComputeWalmartStatus(record, orderItems);
        record.CancellationRequested = orderItems.Any(item => item.IntentToCancel && GetOpenQuantity(item) > 0);
        await _walmartOrderService.UpdateAsync(record);

        // Event failures are only logged, so an error from a handler does not fail an import whose
        // order and record are already saved.
        try
        {
            await _eventPublisher.PublishAsync(new OrderPlacedEvent(order));

            if (order.PaymentStatus == PaymentStatus.Paid)
                await _eventPublisher.PublishAsync(new OrderPaidEvent(order));
        }
        catch (Exception ex)
        {
            await _logger.ErrorAsync($"{WalmartDefaults.SystemName}: post-order event publishing failed for order {order.Id}: {ex.Message}", ex);
        }

        await _logService.LogAsync(account, WalmartLogType.OrderImport, WalmartLogLevel.Information,
            $"Walmart order {purchaseOrderId} {order.CustomOrderNumber} shippingMethod={shippingMethodCode} with {calculatedLines.Count} imported item(s).",
            orderId: order.Id, purchaseOrderId: purchaseOrderId);

        return record;
    }

    #endregion

    #endregion
}
