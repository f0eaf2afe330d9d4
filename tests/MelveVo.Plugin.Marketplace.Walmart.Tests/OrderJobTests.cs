/*
 * Tests the order jobs: importing and acknowledging released orders, applying later Walmart
 * changes, sending tracking, and cancelling. Each fixture loads its Walmart data from data.json,
 * with the first seller's orders replaced by the orders a test builds. During a test, the orders
 * are changed and the recorded requests are read under WalmartStore.Sync. Private job methods are
 * run by name through f.CallAsync, while the public manager methods show the licence refusal.
 * Order and status dates are set relative to now, so runs treat them as recent or as modified.
 */
using MelveVo.Plugin.Marketplace.Walmart.Api;
using MelveVo.Plugin.Marketplace.Walmart.Domain;
using MelveVo.Plugin.Marketplace.Walmart.Services;
using Newtonsoft.Json.Linq;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Shipping;
using Nop.Core.Events;
using Nop.Services.Catalog;
using Nop.Services.Configuration;
using Nop.Services.Customers;
using Nop.Services.Orders;
using Xunit;

namespace MelveVo.Plugin.Marketplace.Walmart.Tests;

/// <summary>
/// Order import, tracking and cancellation (J9–J11) against the Walmart stand-in
/// </summary>
public class OrderJobTests
{
    /// <summary>
    /// The purchase order id used when a test passes no orders, and the default for ImportAsync.
    /// </summary>
    private const string Po = "1800000000001";
    /// <summary>
    /// Read once. Each helper parses it again, so changes to one parsed copy never reach another.
    /// </summary>
    private static readonly string DataJson = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"));

    #region Utilities

    /// <summary>
    /// Walmart dates are Unix milliseconds; the UTC values passed in here give offset zero.
    /// </summary>
    private static long Ms(DateTime value) => new DateTimeOffset(value).ToUnixTimeMilliseconds();

    /// <summary>
    /// Copies the first sample order from a fresh parse and dates it yesterday, so it falls in the
    /// import window; the skip test moves one back 40 days to fall before the import-from date.
    /// </summary>
    private static JObject NewOrder(string po, Action<JObject> change = null)
    {
        var order = (JObject)JObject.Parse(DataJson)["sellers"][0]["orders"][0];
        order["purchaseOrderId"] = po;
        order["orderDate"] = Ms(DateTime.UtcNow.AddDays(-1));
        change?.Invoke(order);
        return order;
    }

    private static JToken Line(JObject order, int index) => order["orderLines"]["orderLine"][index];

    /// <summary>
    /// Replaces the line's status list with the given status and quantity pairs, sending amounts as
    /// strings. It sets statusDate to now so that a later run sees the line as modified.
    /// </summary>
    private static void SetLine(JObject order, int index, params (string Status, int Quantity)[] statuses)
    {
        Line(order, index)["orderLineStatuses"]["orderLineStatus"] = new JArray(statuses.Select(status => new JObject
        {
            ["status"] = status.Status,
            ["statusQuantity"] = new JObject { ["unitOfMeasurement"] = "EACH", ["amount"] = status.Quantity.ToString() }
        }));
        Line(order, index)["statusDate"] = Ms(DateTime.UtcNow);
    }

    /// <summary>
    /// With no orders given, the data holds just one default order, Po.
    /// </summary>
    private static async Task<PluginFixture> CreateAsync(params JObject[] orders)
    {
        var data = JObject.Parse(DataJson);
        data["sellers"][0]["orders"] = new JArray(orders.Length > 0 ? orders : [NewOrder(Po)]);
        return await PluginFixture.CreateAsync(data.ToString());
    }

    /// <summary>
    /// Changes the live order through the same lock the tests use for every access to the fixture's
    /// Walmart data. Single throws if the purchase order id is not there.
    /// </summary>
    private static void OnWalmart(PluginFixture f, string po, Action<JObject> change)
    {
        lock (f.WalmartStore.Sync)
            change(f.WalmartStore.Data.Sellers[0].Orders.Single(order => (string)order["purchaseOrderId"] == po));
    }

    /// <summary>
    /// Copies the matching requests while holding the lock. A suffix such as "/acknowledge" matches
    /// "/v3/orders/{po}/acknowledge" for any order.
    /// </summary>
    private static List<JObject> Calls(PluginFixture f, string pathEnd)
    {
        lock (f.WalmartStore.Sync)
            return f.WalmartStore.Requests.Where(call => ((string)call["path"]).EndsWith(pathEnd)).ToList();
    }

    /// <summary>
    /// Runs one import for the whole account with a fresh result, then reloads the record for po.
    /// The run may also touch other orders, and the result is null if po was never recorded.
    /// </summary>
    private static async Task<WalmartOrder> ImportAsync(PluginFixture f, string po = Po)
    {
        await f.CallAsync<object>("ImportAccountOrdersAsync", f.Account, new WalmartRunResult());
        return await f.Get<WalmartOrderService>().GetByPurchaseOrderIdAsync(po);
    }

    private static async Task<Order> OrderAsync(PluginFixture f, string po) =>
        await f.Get<IOrderService>().GetOrderByIdAsync((await f.Get<WalmartOrderService>().GetByPurchaseOrderIdAsync(po)).OrderId);

    private static List<string> Notes(PluginFixture f, int orderId) =>
        f.Repo<OrderNote>().Table.Where(note => note.OrderId == orderId).Select(note => note.Note).ToList();

    /// <summary>
    /// Ships the given quantity of the order's first item under one tracking number. It does not
    /// publish ShipmentSentEvent; tests do that when they need it.
    /// </summary>
    private static async Task<Shipment> ShipAsync(PluginFixture f, WalmartOrder record, string trackingNumber, int quantity)
    {
        var shipment = new Shipment { OrderId = record.OrderId, TrackingNumber = trackingNumber, ShippedDateUtc = DateTime.UtcNow, CreatedOnUtc = DateTime.UtcNow };
        await f.Repo<Shipment>().InsertAsync(shipment);
        var orderItem = (await f.Get<IOrderService>().GetOrderItemsAsync(record.OrderId)).First();
        await f.Repo<ShipmentItem>().InsertAsync(new ShipmentItem { ShipmentId = shipment.Id, OrderItemId = orderItem.Id, Quantity = quantity });
        return shipment;
    }

    /// <summary>
    /// Returns how many shipments were sent and the error text, which is null on success.
    /// </summary>
    private static Task<(int Sent, string Error)> SendAsync(PluginFixture f, WalmartOrder record) =>
        f.CallAsync<(int, string)>("SendOrderTrackingAsync", f.Account, record);

    #endregion

    /// <summary>The import and tracking runs end at the licence check with its message</summary>
    [Fact]
    public async Task RunsRefuseWithoutLicence()
    {
        // The default fixture does not pass the licence check, as the assertions below show.
        await using var f = await CreateAsync();
        var licence = await f.Get<TestDataPlugin>().GetMessageAboutLicenceAsync();

        // All three public entry points refuse with the licence message. No record is stored and
        // no released orders are requested.
        Assert.Contains(licence, (await f.Manager.ImportOrdersAsync()).Errors);
        Assert.Contains(licence, (await f.Manager.SendTrackingAsync()).Errors);
        Assert.Contains(licence, (await f.Manager.SendTrackingNowAsync([1])).Errors);
        Assert.Empty(f.Repo<WalmartOrder>().Table);
        Assert.Empty(Calls(f, "/released"));
    }

    /// <summary>J9: a released order becomes an acknowledged store order in the primary currency, priced per unit (2 units charged 20.00 are 20.00, not 40.00)</summary>
    [Fact]
    public async Task ImportCreatesStoreOrderAndAcknowledgesIt()
    {
        await using var f = await CreateAsync();
        // EUR becomes primary at rate 1 and USD is set to 2, so Walmart's USD amounts are halved.
        // The line's 20.00 for 2 units gives a unit price of 10 USD, which is 5 EUR, and a
        // subtotal of 10. The total 13.3 is 10 + 2.5 shipping + 0.8 tax.
        var eur = new Currency { Name = "Euro", CurrencyCode = "EUR", Rate = 1 };
        await f.Repo<Currency>().InsertAsync(eur);
        f.Repo<Currency>().Table.Single(currency => currency.CurrencyCode == "USD").Rate = 2;
        f.Get<CurrencySettings>().PrimaryStoreCurrencyId = eur.Id;

        var record = await ImportAsync(f);

        var order = await f.Get<IOrderService>().GetOrderByIdAsync(record.OrderId);
        Assert.Equal((WalmartOrderImportStatus.Imported, WalmartTrackingStatus.WaitingForShipment), (record.ImportStatus, record.TrackingStatus));
        Assert.NotNull(record.AcknowledgedOnUtc);
        Assert.Equal((10m, 2.5m, 0.8m, 13.3m), (order.OrderSubtotalExclTax, order.OrderShippingExclTax, order.OrderTax, order.OrderTotal));
        var item = Assert.Single(await f.Get<IOrderService>().GetOrderItemsAsync(order.Id));
        Assert.Equal((f.Product.Id, 2, 5m), (item.ProductId, item.Quantity, item.UnitPriceExclTax));
        // The two units ordered are taken from the product's stock.
        Assert.Equal(18, f.Product.StockQuantity);

        var customer = await f.Repo<Customer>().GetByIdAsync(order.CustomerId);
        Assert.Equal("buyer@example.com", customer.Email);
        Assert.True(await f.Get<ICustomerService>().IsInCustomerRoleAsync(customer, WalmartDefaults.CustomerRoleSystemName));
        // Both addresses must resolve to the only state row and its country.
        var state = f.Repo<StateProvince>().Table.Single();
        foreach (var addressId in new[] { order.ShippingAddressId, order.BillingAddressId })
        {
            var address = await f.Repo<Address>().GetByIdAsync(addressId);
            Assert.Equal(("Bentonville", state.CountryId, state.Id), (address.City, address.CountryId, address.StateProvinceId));
        }

        var notes = Notes(f, order.Id);
        Assert.Contains(notes, note => note.Contains($"Walmart order {Po}"));
        Assert.Contains(notes, note => note.Contains("confirmed this order"));
        Assert.Single(Calls(f, $"/{Po}/acknowledge"));
        // The acknowledgement is seen on the Walmart side as the status of the first line.
        OnWalmart(f, Po, walmartOrder => Assert.Equal("Acknowledged", (string)Line(walmartOrder, 0)["orderLineStatuses"]["orderLineStatus"][0]["status"]));
    }

    /// <summary>J9: an acknowledgement Walmart refuses leaves the order imported with the error, and the next run sends it again</summary>
    [Fact]
    public async Task RefusedAcknowledgementIsRetriedNextRun()
    {
        await using var f = await CreateAsync();
        // A 400 on this acknowledge call makes the first run fail it; the second run below gets
        // through.
        lock (f.WalmartStore.Sync)
            f.WalmartStore.Data.Faults.Add(new WalmartApi.Fault { Method = "POST", Path = $"/v3/orders/{Po}/acknowledge", Status = 400 });

        var record = await ImportAsync(f);
        Assert.Equal((WalmartOrderImportStatus.Imported, (DateTime?)null), (record.ImportStatus, record.AcknowledgedOnUtc));
        Assert.StartsWith("Acknowledge failed", record.LastError);

        // The retry only acknowledges: there is still a single store order, so nothing is imported
        // twice.
        record = await ImportAsync(f);
        Assert.NotNull(record.AcknowledgedOnUtc);
        Assert.Single(f.Repo<Order>().Table);
    }

    /// <summary>J9: a line whose SKU maps to no product follows the account's behaviour; an order skipped for it is not acknowledged</summary>
    [Fact]
    public async Task UnknownSkuFollowsAccountBehaviour()
    {
        // The first line's SKU is changed to one that matches no product.
        await using var f = await CreateAsync(NewOrder("PO-A", order => Line(order, 0)["item"]["sku"] = "NC-GONE-1"));

        // SkipOrder records the order as Error with no store order and sends no acknowledgement.
        f.Account.UnknownProductBehaviour = UnknownProductBehaviour.SkipOrder;
        var record = await ImportAsync(f, "PO-A");
        Assert.Equal((WalmartOrderImportStatus.Error, 0), (record.ImportStatus, record.OrderId));
        Assert.Empty(Calls(f, "/acknowledge"));

        // Running again on the same record, CreateProduct adds an unpublished product whose SKU is
        // "WALMART" plus the Walmart SKU. Its price is the per-unit 10, not the line's 20.
        f.Account.UnknownProductBehaviour = UnknownProductBehaviour.CreateProduct;
        record = await ImportAsync(f, "PO-A");
        var created = await f.Get<IProductService>().GetProductBySkuAsync("WALMARTNC-GONE-1");
        Assert.Equal((false, 10m), (created.Published, created.Price));
        Assert.Equal(created.Id, (await f.Get<IOrderService>().GetOrderItemsAsync(record.OrderId)).Single().ProductId);
        Assert.Single(Calls(f, "/PO-A/acknowledge"));

        // A second order is added straight to the Walmart data. UseOneVirtualProduct puts its line
        // on the product with WalmartDefaults.VirtualProductSku.
        lock (f.WalmartStore.Sync)
            f.WalmartStore.Data.Sellers[0].Orders.Add(NewOrder("PO-B", order => Line(order, 0)["item"]["sku"] = "NC-GONE-2"));
        f.Account.UnknownProductBehaviour = UnknownProductBehaviour.UseOneVirtualProduct;
        record = await ImportAsync(f, "PO-B");
        var item = (await f.Get<IOrderService>().GetOrderItemsAsync(record.OrderId)).Single();
        Assert.Equal(WalmartDefaults.VirtualProductSku, (await f.Get<IProductService>().GetProductByIdAsync(item.ProductId)).Sku);
    }

    /// <summary>J9: orders before the import-from date, fulfilled by Walmart or fully cancelled are recorded Skipped, not acknowledged; RetryImportAsync clears only records not imported</summary>
    [Fact]
    public async Task SkipsOrdersAndRetriesOnlyThoseNotImported()
    {
        // One order is importable; the other three are each skipped for a different reason: an
        // early date, WFS fulfilment, and every unit cancelled.
        await using var f = await CreateAsync(NewOrder(Po),
            NewOrder("PO-EARLY", order => order["orderDate"] = Ms(DateTime.UtcNow.AddDays(-40))),
            NewOrder("PO-WFS", order => order["shipNode"]["type"] = "WFSFulfilled"),
            NewOrder("PO-CANCELLED", order => SetLine(order, 0, ("Cancelled", 2))));

        var result = new WalmartRunResult();
        // Lists from 60 days back, so PO-EARLY is in the list too, and ImportReleasedOrderAsync
        // itself must skip it by the import-from date.
        var listed = await f.Get<WalmartHttpClient>().GetReleasedOrdersAsync(f.Account, DateTime.UtcNow.AddDays(-60), null);
        foreach (var walmartOrder in listed.Data.List.Elements.Order)
            await f.CallAsync<bool>("ImportReleasedOrderAsync", f.Account, walmartOrder, null, result);

        var records = f.Repo<WalmartOrder>().Table.ToList();
        // Skipped orders are stored with no store order, and only Po is acknowledged.
        Assert.Equal((1, 3), (result.Succeeded, result.Skipped));
        Assert.All(records.Where(record => record.PurchaseOrderId != Po),
            record => Assert.Equal((WalmartOrderImportStatus.Skipped, 0), (record.ImportStatus, record.OrderId)));
        Assert.Equal($"/v3/orders/{Po}/acknowledge", (string)Assert.Single(Calls(f, "/acknowledge"))["path"]);

        // Given all four ids, RetryImportAsync clears the three skipped records and keeps the
        // imported one.
        Assert.Equal(3, await f.Manager.RetryImportAsync(records.Select(record => record.Id).ToList()));
        Assert.Equal(Po, Assert.Single(f.Repo<WalmartOrder>().Table).PurchaseOrderId);
    }

    /// <summary>J9: a later run applies Walmart's cancellations and shipments to the store orders</summary>
    [Fact]
    public async Task LaterRunAppliesWalmartCancellationsAndShipments()
    {
        // Both orders are imported. Walmart then cancels one unit of PO-PART and ships the other,
        // and cancels both units of PO-GONE.
        await using var f = await CreateAsync(NewOrder("PO-PART"), NewOrder("PO-GONE"));
        var part = await ImportAsync(f, "PO-PART");
        OnWalmart(f, "PO-PART", order => SetLine(order, 0, ("Cancelled", 1), ("Shipped", 1)));
        OnWalmart(f, "PO-GONE", order => SetLine(order, 0, ("Cancelled", 2)));

        // The run processes both orders; its return value for Po is not used.
        await ImportAsync(f);

        var partOrder = await OrderAsync(f, "PO-PART");
        // With one unit cancelled and the other shipped, the order is complete and shipped.
        Assert.Equal((OrderStatus.Complete, ShippingStatus.Shipped), (partOrder.OrderStatus, partOrder.ShippingStatus));
        var item = (await f.Get<WalmartOrderService>().GetItemsAsync(part.Id)).Single();
        Assert.Equal((1, 1), (item.QuantityShipped, item.QuantityCancelled));
        Assert.Contains(Notes(f, partOrder.Id), note => note.Contains("Walmart cancelled line 1"));
        Assert.Equal(WalmartDefaults.WalmartStatusShipped, part.WalmartStatus);

        Assert.Equal(OrderStatus.Cancelled, (await OrderAsync(f, "PO-GONE")).OrderStatus);
        Assert.Equal(18, f.Product.StockQuantity);
        // These cancellations came from Walmart, so no cancel request goes back.
        Assert.Empty(Calls(f, "/cancel"));
    }

    /// <summary>J9: modified orders left beyond the run's last page keep the sync time, so the next run lists them again</summary>
    [Fact]
    public async Task ModifiedOrdersLeftForNextRunKeepSyncTime()
    {
        // The order date lies before ImportOrdersFromUtc, but the fresh statusDate makes the order
        // count as modified.
        var modified = NewOrder(Po, order => { order["orderDate"] = Ms(DateTime.UtcNow.AddDays(-10)); Line(order, 0)["statusDate"] = Ms(DateTime.UtcNow); });
        await using var f = await CreateAsync(modified);
        f.Account.ImportOrdersFromUtc = DateTime.UtcNow.AddDays(-1);
        // Copies fill MaxOrderPagesPerRun × OrdersPageSize; with the original there is one more
        // order than the run's pages hold, so the run ends with work left.
        lock (f.WalmartStore.Sync)
            f.WalmartStore.Data.Sellers[0].Orders.AddRange(Enumerable.Range(0, WalmartDefaults.MaxOrderPagesPerRun * WalmartDefaults.OrdersPageSize)
                .Select(index => { var order = (JObject)modified.DeepClone(); order["purchaseOrderId"] = $"PO-{index}"; return order; }));

        await ImportAsync(f);

        // The sync time is not advanced, so the next run lists the same orders again.
        Assert.Null(f.Account.LastOrdersSyncUtc);
    }

    /// <summary>J10: a sent shipment queues the order; each shipment goes to Walmart with its tracking number and the mapped, else default, carrier until every line is sent</summary>
    [Fact]
    public async Task ShipmentSentIsQueuedAndItsTrackingSent()
    {
        await using var f = await CreateAsync();
        var record = await ImportAsync(f);
        // Ships one of the order's two units.
        var shipment = await ShipAsync(f, record, "1Z001", 1);

        // Publishing the event queues the order for tracking.
        await f.Get<IEventPublisher>().PublishAsync(new ShipmentSentEvent(shipment));
        Assert.Equal(WalmartTrackingStatus.Pending, record.TrackingStatus);

        // The mapping turns this shipment's carrier into FEDEX in the request. Without a mapping
        // the default sent is UPS, as the final assertion shows.
        f.Account.CarrierMapping = "Standard=fedex";
        Assert.Equal((1, (string)null), await SendAsync(f, record));
        var item = (await f.Get<WalmartOrderService>().GetItemsAsync(record.Id)).Single();
        // One unit has been sent, so the order stays Pending until the second is sent.
        Assert.Equal((1, WalmartTrackingStatus.Pending), (item.QuantitySent, record.TrackingStatus));

        await ShipAsync(f, record, "1Z002", 1);
        f.Account.CarrierMapping = null;
        Assert.Equal((1, (string)null), await SendAsync(f, record));
        // Now every unit is sent, so the status is Sent.
        Assert.Equal((2, WalmartTrackingStatus.Sent), (item.QuantitySent, record.TrackingStatus));

        // The recorded shipping calls keep their order, so the carriers read back match the two
        // shipments in turn.
        var sent = Calls(f, "/shipping").Select(call => JObject.Parse((string)call["body"]).SelectToken("$..trackingInfo"));
        Assert.Equal(new[] { "FEDEX 1Z001", "UPS 1Z002" }, sent.Select(tracking => $"{tracking["carrierName"]["carrier"]} {tracking["trackingNumber"]}"));
    }

    /// <summary>J10: a Walmart error makes the tracking Failed with a retry time, Abandoned after MaxAttempts</summary>
    [Fact]
    public async Task TrackingErrorIsRetriedThenAbandoned()
    {
        await using var f = await CreateAsync();
        var record = await ImportAsync(f);
        await ShipAsync(f, record, "1Z001", 2);
        var settings = await f.Get<ISettingService>().LoadSettingAsync<WalmartMarketplaceSettings>();
        // Saved through the setting service so the send reads the new value; two failures are then
        // enough to give up.
        settings.MaxAttempts = 2;
        await f.Get<ISettingService>().SaveSettingAsync(settings);
        // Times = 2 makes both sends below fail.
        lock (f.WalmartStore.Sync)
            f.WalmartStore.Data.Faults.Add(new WalmartApi.Fault { Method = "POST", Path = $"/v3/orders/{Po}/shipping", Status = 400, Times = 2 });

        var (sent, error) = await SendAsync(f, record);
        // After the first failure, nothing is sent, one attempt is counted, and a retry time is
        // set in the future.
        Assert.Equal((0, WalmartTrackingStatus.Failed, 1), (sent, record.TrackingStatus, record.TrackingAttempts));
        Assert.Contains("Failure 400", error);
        Assert.True(record.NextTrackingAttemptOnUtc > DateTime.UtcNow);

        // The second failure reaches MaxAttempts, so tracking is Abandoned, no retry time is left,
        // and no unit is counted as sent.
        await SendAsync(f, record);
        Assert.Equal((WalmartTrackingStatus.Abandoned, null), (record.TrackingStatus, record.NextTrackingAttemptOnUtc));
        Assert.Equal(0, (await f.Get<WalmartOrderService>().GetItemsAsync(record.Id)).Single().QuantitySent);
    }

    /// <summary>J11: cancelling an imported order notes the licence refusal, or that manual cancellation is needed when the account does not cancel on Walmart</summary>
    [Fact]
    public async Task CancellingOrderNotesRefusalOrManualCancellation()
    {
        await using var f = await CreateAsync(NewOrder("PO-1"), NewOrder("PO-2"));
        await ImportAsync(f);
        var licence = await f.Get<TestDataPlugin>().GetMessageAboutLicenceAsync();

        // PO-1 is cancelled through the order processing service and refused by the licence check.
        // PO-2 gets the cancelled event directly, after CancelOnWalmart is turned off.
        await f.Get<IOrderProcessingService>().CancelOrderAsync(await OrderAsync(f, "PO-1"), false);
        f.Account.CancelOnWalmart = false;
        await f.Get<IEventPublisher>().PublishAsync(new OrderCancelledEvent(await OrderAsync(f, "PO-2")));

        Assert.Contains(Notes(f, (await OrderAsync(f, "PO-1")).Id), note => note.Contains(licence) && note.Contains("NOT cancelled"));
        Assert.Contains(Notes(f, (await OrderAsync(f, "PO-2")).Id), note => note.Contains("requires a manual seller cancellation"));
        // Cancelling the order means no tracking is needed for it.
        Assert.Equal(WalmartTrackingStatus.NotRequired, (await f.Get<WalmartOrderService>().GetByPurchaseOrderIdAsync("PO-1")).TrackingStatus);
        Assert.Empty(Calls(f, "/cancel"));
    }

    /// <summary>J11 behind the licence check: open lines are cancelled on Walmart with the account's reason, lines the buyer asked to cancel with the customer's reason, a failed cancellation again on the next run</summary>
    [Fact]
    public async Task CancelsOpenLinesOnWalmartWithReasons()
    {
        await using var f = await CreateAsync(NewOrder(Po, order =>
        {
            var second = Line(order, 0).DeepClone();
            second["lineNumber"] = "2";
            second["orderLineQuantity"]["amount"] = "1";
            ((JArray)order["orderLines"]["orderLine"]).Add(second);
            SetLine(order, 1, ("Created", 1));
        }));
        var record = await ImportAsync(f);
        OnWalmart(f, Po, order => { Line(order, 1)["intentToCancel"] = "Y"; Line(order, 1)["statusDate"] = Ms(DateTime.UtcNow); });
        // The first cancel request fails, so the run notes the failure and the next run tries
        // again.
        lock (f.WalmartStore.Sync)
            f.WalmartStore.Data.Faults.Add(new WalmartApi.Fault { Method = "POST", Path = $"/v3/orders/{Po}/cancel", Status = 400 });

        await ImportAsync(f);
        Assert.Contains(Notes(f, record.OrderId), note => note.Contains("Cancellation of line 2") && note.Contains("failed on Walmart"));
        await ImportAsync(f);
        var items = await f.Get<WalmartOrderService>().GetItemsAsync(record.Id);
        var response = await f.CallAsync<WalmartResponse<OrderResponse>>("CancelLinesOnWalmartAsync", f.Account, record, items,
            new List<(WalmartOrderItem, int, string)> { (items[0], 2, "ITEM_TEMPORARILY_UNAVAILABLE") });

        Assert.True(response.IsSuccess);
        Assert.All(items, item => Assert.Equal((true, item.Quantity), (item.CancellationSent, item.QuantityCancelled)));
        Assert.Contains(Notes(f, record.OrderId), note => note.Contains("Line 2 (DEMO-SKU-1) cancelled on Walmart"));
        OnWalmart(f, Po, order => Assert.Equal(new[] { "1 Cancelled 2 ITEM_TEMPORARILY_UNAVAILABLE", "2 Cancelled 1 CUSTOMER_REQUESTED_SELLER_TO_CANCEL" },
            order["orderLines"]["orderLine"].SelectMany(line => line["orderLineStatuses"]["orderLineStatus"].Select(status =>
                $"{line["lineNumber"]} {status["status"]} {status["statusQuantity"]["amount"]} {status["cancellationReason"]}"))));
    }
}
