// A short host doing nopCommerce's part on the nopCommerce stand-in (stubs/Nop): seeds a store, installs the plug-in, points
// a Walmart account at the Walmart stand-in (Walmart:ApiBaseUrl) and serves the admin pages. Start: dotnet run --project example
using System.Net;
using System.Text.Encodings.Web;
using MelveVo.Plugin.Marketplace.Walmart;
using MelveVo.Plugin.Marketplace.Walmart.Domain;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewEngines;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Shipping;
using Nop.Core.Domain.Stores;
using Nop.Core.Events;
using Nop.Data;
using Nop.Services.Cms;
using Nop.Services.Configuration;
using Nop.Services.Customers;
using Nop.Services.Orders;
using Nop.Services.ScheduleTasks;
using Nop.Services.Security;
using Nop.Web.Areas.Admin.Models.Catalog;
using Nop.Web.Areas.Admin.Models.Common;
using Nop.Web.Areas.Admin.Models.Orders;
using Nop.Web.Framework.Infrastructure;
using Nop.Web.Framework.Infrastructure.Extensions;

// Builds a web host, seeds a store in one startup scope, then serves small HTML admin pages. The
// seeding covers a language, a currency, a country, a product, an admin customer, the Walmart
// plug-in and its settings, an account and one order. A middleware makes the seeded admin the
// current customer of every request, so admin must be assigned before app.Run. The product and
// order pages render the plug-in's widgets through WidgetZoneAsync. The cancel and ship posts go
// through order cancellation or publish ShipmentSentEvent, the warnings page lists what handlers
// of SystemWarningCreatedEvent add, and the task pages list schedule tasks and run one by its
// type.
var builder = WebApplication.CreateBuilder(args);
// The default address is bound only when no "urls" value is configured, so a --urls argument or
// setting overrides it.
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
    builder.WebHost.UseUrls("http://localhost:5000");
// The plug-in assembly, the one holding WalmartDefaults, is passed so its types get registered
// along with the host services.
builder.Services.AddNopStandIn(builder.Configuration, typeof(WalmartDefaults).Assembly);
builder.Services.AddControllersWithViews();
var app = builder.Build();

//seed the store, install the plug-in and add the Walmart account
Customer admin;
// Repositories and services are resolved from a scope because no request scope exists during
// startup.
using (var scope = app.Services.CreateScope())
{
    T Get<T>() => scope.ServiceProvider.GetRequiredService<T>();
    // Each insert is awaited before the next step, since later steps read the Id it gives the
    // entity (usd.Id, us.Id, product.Id, role.Id, admin.Id, order.Id).
    Task Insert<T>(T entity) where T : BaseEntity => Get<IRepository<T>>().InsertAsync(entity);

    await Insert(new Language { Name = "English", LanguageCulture = "en-US", Published = true });
    await Insert(new Store { Name = "Demo store", Url = "http://localhost:5000/" });
    var usd = new Currency { Name = "US Dollar", CurrencyCode = "USD", Rate = 1 };
    await Insert(usd);
    await Get<ISettingService>().SaveSettingAsync(new CurrencySettings { PrimaryStoreCurrencyId = usd.Id });
    var us = new Country { Name = "United States", TwoLetterIsoCode = "US", ThreeLetterIsoCode = "USA" };
    await Insert(us);
    await Insert(new StateProvince { CountryId = us.Id, Name = "Arkansas", Abbreviation = "AR", Published = true });
    var product = new Product
    {
        Name = "Demo product", Sku = "DEMO-SKU-1", Gtin = "012345678905", Price = 10m, StockQuantity = 20, Weight = 2m,
        ProductType = ProductType.SimpleProduct, ManageInventoryMethod = ManageInventoryMethod.ManageStock,
        Published = true, VisibleIndividually = true, IsShipEnabled = true,
        CreatedOnUtc = DateTime.UtcNow, UpdatedOnUtc = DateTime.UtcNow
    };
    await Insert(product);

    var role = new CustomerRole { Name = "Administrators", SystemName = "Administrators", Active = true, IsSystemRole = true };
    await Get<ICustomerService>().InsertCustomerRoleAsync(role);
    admin = new Customer { CustomerGuid = Guid.NewGuid(), Email = "admin@example.com", Active = true, CreatedOnUtc = DateTime.UtcNow };
    await Get<ICustomerService>().InsertCustomerAsync(admin);
    await Get<ICustomerService>().AddCustomerRoleMappingAsync(new CustomerCustomerRoleMapping { CustomerId = admin.Id, CustomerRoleId = role.Id });
    // Maps the Administrators role to the permission records named by WalmartPermissionProvider,
    // so the signed-in admin passes the plug-in's permission checks.
    await Get<IPermissionService>().InsertPermissionMappingAsync(role.Id, WalmartPermissionProvider.Marketplace, WalmartPermissionProvider.App);

    // Installing runs before the settings load, so the loaded settings are the installed ones;
    // ApiBaseUrl is then overwritten and saved.
    await Get<TestDataPlugin>().InstallAsync();
    var settings = await Get<ISettingService>().LoadSettingAsync<WalmartMarketplaceSettings>();
    settings.ApiBaseUrl = app.Configuration["Walmart:ApiBaseUrl"] ?? "http://127.0.0.1:5080";
    await Get<ISettingService>().SaveSettingAsync(settings);
    await Insert(new WalmartAccount
    {
        Name = "Demo seller", Active = true, ClientId = "demo-client", ClientSecret = "demo-secret", ProductKey = ProductKey.Sku,
        SkuPrefix = "NC-", UploadPrices = true, UploadQuantities = true, ImportOrders = true, UploadTracking = true,
        DefaultCarrier = "UPS", CancelOnWalmart = true, CreatedOnUtc = DateTime.UtcNow
    });

    //one order placed in the store, for the order page and its actions
    var order = new Order
    {
        OrderGuid = Guid.NewGuid(), CustomerId = admin.Id, OrderStatus = OrderStatus.Processing, CustomerCurrencyCode = "USD",
        CurrencyRate = 1, OrderTotal = 20m, CreatedOnUtc = DateTime.UtcNow
    };
    // The order is inserted before its item, which needs order.Id; the total of 20 equals the
    // item's 2 × 10.
    await Get<IOrderService>().InsertOrderAsync(order);
    await Get<IOrderService>().InsertOrderItemAsync(new OrderItem
    {
        OrderItemGuid = Guid.NewGuid(), OrderId = order.Id, ProductId = product.Id, Quantity = 2, UnitPriceInclTax = 10m, PriceInclTax = 20m
    });
}

//the admin is signed in
app.Use(async (http, next) =>
{
    // The Customer object captured at seeding is set on each request's work context before the
    // rest of the pipeline runs.
    await http.RequestServices.GetRequiredService<IWorkContext>().SetCurrentCustomerAsync(admin);
    await next();
});

app.MapGet("/", () => Page("Admin", string.Empty));

app.MapGet("/Admin/Product/Edit/{id:int}", async (int id, HttpContext http, IRepository<Product> products) =>
{
    var product = await products.GetByIdAsync(id);
    // Table encodes the values and the name is encoded for Page; the widget zone gets a
    // ProductModel holding only the product Id.
    return product is null ? Results.NotFound() : Page($"Edit product details - {E(product.Name)}",
        Table(("SKU", product.Sku), ("GTIN", product.Gtin), ("Price", product.Price), ("Stock quantity", product.StockQuantity))
        + await WidgetZoneAsync(http, AdminWidgetZones.ProductDetailsBlock, new ProductModel { Id = product.Id }));
});

app.MapGet("/Admin/Order/Edit/{id:int}", async (int id, HttpContext http, IOrderService orders, IRepository<OrderNote> notes, IRepository<Shipment> shipments) =>
{
    var order = await orders.GetOrderByIdAsync(id);
    if (order is null)
        return Results.NotFound();

    // Product ids and quantities are integers, so they are written without encoding.
    var items = string.Concat((await orders.GetOrderItemsAsync(id)).Select(item => $"<li>Product {item.ProductId} × {item.Quantity}: {item.PriceInclTax:0.00}</li>"));
    // ToList runs the query before the formatting, which happens in memory; dates use the "u"
    // universal sortable format.
    var sent = string.Concat(shipments.Table.Where(shipment => shipment.OrderId == id).ToList().Select(shipment => $"<li>{E(shipment.TrackingNumber)}, sent {shipment.ShippedDateUtc:u}</li>"));
    var noteList = string.Concat(notes.Table.Where(note => note.OrderId == id).ToList().Select(note => $"<li>{note.CreatedOnUtc:u} {E(note.Note)}</li>"));
    return Page($"Edit order details - {order.Id}", Table(("Order status", order.OrderStatus), ("Order total", order.OrderTotal.ToString("0.00")))
        + $"<h2>Products</h2><ul>{items}</ul><h2>Shipments</h2><ul>{sent}</ul><h2>Order notes</h2><ul>{noteList}</ul>"
        + $"<form method=\"post\" action=\"/Admin/Order/Cancel/{id}\"><button>Cancel order</button></form>"
        + $"<form method=\"post\" action=\"/Admin/Order/Ship/{id}\"><button>Add shipment and mark as sent</button></form>"
        + await WidgetZoneAsync(http, AdminWidgetZones.OrderDetailsBlock, new OrderModel { Id = order.Id }));
});

//the order-cancelled event is published by the host's cancellation
app.MapPost("/Admin/Order/Cancel/{id:int}", async (int id, IOrderService orders, IOrderProcessingService processing) =>
{
    var order = await orders.GetOrderByIdAsync(id);
    // Cancels only when the order exists and is not already cancelled; a missing order still
    // redirects, and the edit page then answers 404.
    if (order?.OrderStatus is not (null or OrderStatus.Cancelled))
        await processing.CancelOrderAsync(order, false);
    return Results.Redirect($"/Admin/Order/Edit/{id}");
});

app.MapPost("/Admin/Order/Ship/{id:int}", async (int id, IOrderService orders, IRepository<Shipment> shipments, IRepository<ShipmentItem> shipmentItems, IEventPublisher eventPublisher) =>
{
    // The tracking number is "1Z" plus the UTC time to the second, so two shipments in the same
    // second share a number; the order id is not checked.
    var shipment = new Shipment { OrderId = id, TrackingNumber = $"1Z{DateTime.UtcNow:yyMMddHHmmss}", ShippedDateUtc = DateTime.UtcNow, CreatedOnUtc = DateTime.UtcNow };
    await shipments.InsertAsync(shipment);
    // One shipment item per order item with its full quantity, each pointing at the shipment
    // inserted above.
    foreach (var item in await orders.GetOrderItemsAsync(id))
        await shipmentItems.InsertAsync(new ShipmentItem { ShipmentId = shipment.Id, OrderItemId = item.Id, Quantity = item.Quantity });
    // Published after the items are stored, so handlers of the event can read them.
    await eventPublisher.PublishAsync(new ShipmentSentEvent(shipment));
    return Results.Redirect($"/Admin/Order/Edit/{id}");
});

app.MapGet("/Admin/Common/Warnings", async (IEventPublisher eventPublisher) =>
{
    // Handlers add to the event's SystemWarnings list; the page shows whatever it holds after
    // publishing, with text left unencoded only when DontEncode is set.
    var warnings = new SystemWarningCreatedEvent();
    await eventPublisher.PublishAsync(warnings);
    return Page("System warnings", $"<ul>{string.Concat(warnings.SystemWarnings.Select(warning =>
        $"<li class=\"{warning.Level}\">{warning.Level}: {(warning.DontEncode ? warning.Text : E(warning.Text))}</li>"))}</ul>");
});

// A null result leaves out the message line above the table.
app.MapGet("/Admin/ScheduleTask/List", async (IScheduleTaskService tasks) => Page("Schedule tasks", await TasksAsync(tasks, null)));

//runs the task by its type string, as the host's "Run now" does
app.MapPost("/Admin/ScheduleTask/RunNow", async (string type, IScheduleTaskService tasks, IScheduleTaskRunner runner) =>
{
    // The type comes from the query string that TasksAsync builds with Uri.EscapeDataString.
    var task = await tasks.GetTaskByTypeAsync(type);
    if (task is null)
        return Results.NotFound();

    var result = $"{task.Name}: the task has been run.";
    try
    {
        // A failing task does not produce an error page: its exception message replaces the
        // success text in the page.
        await runner.ExecuteAsync(task, true, true);
    }
    catch (Exception exception)
    {
        result = $"{task.Name}: {exception.Message}";
    }

    return Page("Schedule tasks", await TasksAsync(tasks, result));
});

app.Run();

// A null value gives null, which string interpolation writes as empty text.
static string E(object value) => WebUtility.HtmlEncode(value?.ToString());

static string Table(params (string Name, object Value)[] rows) =>
    $"<table>{string.Concat(rows.Select(row => $"<tr><th>{row.Name}</th><td>{E(row.Value)}</td></tr>"))}</table>";

// The title is put into both <title> and <h1> as given, so callers encode any stored text in it;
// the nav links always point at product 1 and order 1.
static IResult Page(string title, string body) => Results.Content("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + title
    + "</title><style>body{font-family:sans-serif}th{text-align:left}</style></head><body>"
    + "<nav><a href=\"/Admin/Product/Edit/1\">Product</a> | <a href=\"/Admin/Order/Edit/1\">Order</a> | "
    + "<a href=\"/Admin/Common/Warnings\">System warnings</a> | <a href=\"/Admin/ScheduleTask/List\">Schedule tasks</a></nav><h1>" + title + "</h1>" + body + "</body></html>", "text/html; charset=utf-8");

static async Task<string> TasksAsync(IScheduleTaskService tasks, string result) =>
    (result is null ? string.Empty : $"<p><b>{E(result)}</b></p>") + "<table><tr><th>Name</th><th>Last start</th><th>Last success</th><th></th></tr>"
    + string.Concat((await tasks.GetAllTasksAsync(true)).Select(task => $"<tr><td>{E(task.Name)}</td><td>{task.LastStartUtc:u}</td><td>{task.LastSuccessUtc:u}</td>"
        + $"<td><form method=\"post\" action=\"/Admin/ScheduleTask/RunNow?type={Uri.EscapeDataString(task.Type)}\"><button>Run now</button></form></td></tr>")) + "</table>";

//renders the widgets of a zone as the host's widget zone does: the view component of each widget plug-in of the zone
static async Task<string> WidgetZoneAsync(HttpContext http, string widgetZone, object additionalData)
{
    // Widget output is collected in this writer and wrapped in one div at the end.
    var html = new StringWriter();
    // A view context is built by hand from the request, since these endpoints are not MVC actions;
    // PageView only fills the view slot and the temp data comes from the request.
    var viewContext = new ViewContext(new ActionContext(http, http.GetRouteData(), new ActionDescriptor()), new PageView(),
        new ViewDataDictionary(new EmptyModelMetadataProvider(), new ModelStateDictionary()),
        http.RequestServices.GetRequiredService<ITempDataDictionaryFactory>().GetTempData(http), html, new HtmlHelperOptions());
    var viewComponentHelper = http.RequestServices.GetRequiredService<IViewComponentHelper>();
    ((IViewContextAware)viewComponentHelper).Contextualize(viewContext);
    // Each active widget plug-in for the zone has its view component invoked with an anonymous
    // object, so the component's parameters named widgetZone and additionalData receive those
    // values.
    foreach (var plugin in await http.RequestServices.GetRequiredService<IWidgetPluginManager>().LoadActivePluginsAsync(widgetZone))
        (await viewComponentHelper.InvokeAsync(plugin.GetWidgetViewComponent(widgetZone), new { widgetZone, additionalData })).WriteTo(html, HtmlEncoder.Default);
    // The zone name is written into data-zone unencoded.
    return $"<div class=\"widget-zone\" data-zone=\"{widgetZone}\">{html}</div>";
}

//the page that holds a widget zone
internal class PageView : IView
{
    public string Path => "/";

    /// <summary>
    /// Rendering does nothing, because view component output goes straight to the writer held by
    /// the view context.
    /// </summary>
    public Task RenderAsync(ViewContext context) => Task.CompletedTask;
}
