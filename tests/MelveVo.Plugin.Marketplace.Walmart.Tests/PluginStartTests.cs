/*
 * Covers the plug-in's lifecycle and its admin widgets. One test installs through the fixture and
 * checks settings, locale resources, enum names and schedule tasks before and after uninstall.
 * Another runs the schema migration up and down on a private in-memory SQLite database without the
 * fixture. The panel tests sign in an administrator holding the plug-in's permissions and render
 * the product and order widget zones through the real widget plug-in manager. They then inspect
 * either the view model or the empty content that stands for a hidden panel.
 */
using FluentMigrator.Runner;
using MelveVo.Plugin.Marketplace.Walmart.Areas.Admin.Models;
using MelveVo.Plugin.Marketplace.Walmart.Data;
using MelveVo.Plugin.Marketplace.Walmart.Domain;
using MelveVo.Plugin.Marketplace.Walmart.Services;
using MelveVo.Plugin.Marketplace.Walmart.Services.SynchronizationTasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ViewComponents;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Configuration;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Orders;
using Nop.Services.Cms;
using Nop.Services.Configuration;
using Nop.Services.Customers;
using Nop.Services.Localization;
using Nop.Services.Orders;
using Nop.Services.ScheduleTasks;
using Nop.Services.Security;
using Nop.Web.Areas.Admin.Models.Catalog;
using Nop.Web.Areas.Admin.Models.Orders;
using Nop.Web.Framework.Infrastructure;
using Xunit;

namespace MelveVo.Plugin.Marketplace.Walmart.Tests;

public class PluginStartTests
{
    /// <summary>
    /// Looks up the widget for the zone, requiring exactly one active plug-in, and builds its view
    /// component from the fixture scope so it sees the same services and current customer. It then
    /// calls InvokeAsync by reflection with the zone and the page model; the cast expects
    /// InvokeAsync to return Task&lt;IViewComponentResult&gt;.
    /// </summary>
    private static async Task<IViewComponentResult> InvokeZoneAsync(PluginFixture f, string zone, object additionalData)
    {
        var plugin = Assert.Single(await f.Get<IWidgetPluginManager>().LoadActivePluginsAsync(zone));
        var component = ActivatorUtilities.CreateInstance(f.Scope.ServiceProvider, plugin.GetWidgetViewComponent(zone));
        return await (Task<IViewComponentResult>)component.GetType().GetMethod("InvokeAsync").Invoke(component, [zone, additionalData]);
    }

    /// <summary>
    /// A shown panel is a view result whose model has type T; any other result fails the test.
    /// </summary>
    private static T Model<T>(IViewComponentResult result) => Assert.IsType<T>(Assert.IsType<ViewViewComponentResult>(result).ViewData.Model);

    /// <summary>
    /// A hidden panel is a content result with empty text, not an exception or a missing view.
    /// </summary>
    private static void AssertHidden(IViewComponentResult result) => Assert.Empty(Assert.IsType<ContentViewComponentResult>(result).Content);

    /// <summary>
    /// The panels check the Marketplace and App permissions, so the customer needs a role mapped to
    /// both. Setting it as current customer on IWorkContext makes the following widget calls run as
    /// this administrator.
    /// </summary>
    private static async Task SignInAdminAsync(PluginFixture f)
    {
        var customers = f.Get<ICustomerService>();
        var role = new CustomerRole { Name = "Administrators", SystemName = "Administrators", Active = true, IsSystemRole = true };
        await customers.InsertCustomerRoleAsync(role);
        var admin = new Customer { CustomerGuid = Guid.NewGuid(), Email = "admin@example.com", Active = true, CreatedOnUtc = DateTime.UtcNow };
        await customers.InsertCustomerAsync(admin);
        await customers.AddCustomerRoleMappingAsync(new CustomerCustomerRoleMapping { CustomerId = admin.Id, CustomerRoleId = role.Id });
        await f.Get<IPermissionService>().InsertPermissionMappingAsync(role.Id, WalmartPermissionProvider.Marketplace, WalmartPermissionProvider.App);
        await f.Get<IWorkContext>().SetCurrentCustomerAsync(admin);
    }

    /// <summary>J1: install saves the settings, resources and four tasks; uninstall removes them</summary>
    [Fact]
    public async Task InstallThenUninstall()
    {
        await using var f = await PluginFixture.CreateAsync();
        var localization = f.Get<ILocalizationService>();
        // Every static property of WalmartDefaults.Locales is read as a resource key, so all of
        // them are expected to hold strings.
        var locales = typeof(WalmartDefaults.Locales).GetProperties().Select(property => (string)property.GetValue(null)).ToList();
        var settings = await f.Get<ISettingService>().LoadSettingAsync<WalmartMarketplaceSettings>();
        Assert.Equal((30, 5, 90, WalmartDefaults.PriceQuantityPageSize), (settings.LogRetentionDays, settings.MaxAttempts, settings.PiiRetentionDays, settings.PriceQuantityPerRun));
        foreach (var key in locales)
            Assert.NotEqual(key, await localization.GetResourceAsync(key));
        Assert.Equal("Walmart", await localization.GetResourceAsync("Admin.MelveVo.Plugin.Marketplace.Walmart.Product.Panel"));
        // Enum display text comes from resources; without them it falls back to the member name,
        // as checked after uninstall.
        Assert.Equal("Not published", await localization.GetLocalizedEnumAsync(WalmartListingStatus.NotPublished));
        var tasks = await f.Get<IScheduleTaskService>().GetAllTasksAsync(true);
        // Sorting by type name makes the check independent of task order in the database, and
        // Type.GetType also proves each stored type name resolves.
        Assert.Equal(new[] { typeof(SendTrackingService), typeof(SyncPriceQuantityService), typeof(TaskManager), typeof(UploadListingsService) },
            tasks.Select(task => Type.GetType(task.Type)).OrderBy(type => type.Name));

        await f.Get<TestDataPlugin>().UninstallAsync();

        // Settings are stored under the lowercased class name and a dot, so this prefix catches
        // every field of WalmartMarketplaceSettings.
        Assert.DoesNotContain(f.Repo<Setting>().Table, setting => setting.Name.StartsWith("walmartmarketplacesettings."));
        foreach (var key in locales)
            Assert.Equal(key, await localization.GetResourceAsync(key));
        Assert.Equal("NotPublished", await localization.GetLocalizedEnumAsync(WalmartListingStatus.NotPublished));
        Assert.Empty(await f.Get<IScheduleTaskService>().GetAllTasksAsync(true));
    }

    /// <summary>J1: the installation migration creates the five tables and their indexes on SQLite; Down removes them</summary>
    [Fact]
    public async Task SchemaMigrationUpAndDown()
    {
        // A shared-cache in-memory database lives only while a connection is open. db therefore
        // stays open for the whole test, and the runner's own connections, using the same string,
        // see the same data; the Guid keeps runs apart.
        var connectionString = $"Data Source=walmart{Guid.NewGuid():N};Mode=Memory;Cache=Shared";
        await using var db = new SqliteConnection(connectionString);
        await db.OpenAsync();
        await using var services = new ServiceCollection().AddFluentMigratorCore()
            .ConfigureRunner(runner => runner.AddSQLite().WithGlobalConnectionString(connectionString).ScanIn(typeof(SchemaMigration).Assembly).For.Migrations())
            .BuildServiceProvider();
        var runner = services.GetRequiredService<IMigrationRunner>();
        // Listed alphabetically because NamesAsync orders by name.
        string[] tables = [nameof(WalmartAccount), nameof(WalmartListing), nameof(WalmartLog), nameof(WalmartOrder), nameof(WalmartOrderItem)];

        async Task<List<string>> NamesAsync(string type)
        {
            await using var command = db.CreateCommand();
            // Each row reads as table.name; internal sqlite objects and FluentMigrator's
            // VersionInfo table are left out, so the list holds only the plug-in's schema.
            command.CommandText = "SELECT tbl_name || '.' || name FROM sqlite_master WHERE type = $type AND name NOT LIKE 'sqlite%' AND name <> 'VersionInfo' ORDER BY name";
            command.Parameters.AddWithValue("$type", type);
            var names = new List<string>();
            await using var reader = await command.ExecuteReaderAsync();
            while (await reader.ReadAsync())
                names.Add(reader.GetString(0));
            return names;
        }

        runner.MigrateUp();

        // Keeping the part before the dot gives the table names, which must equal the five
        // expected ones in order.
        Assert.Equal(tables, (await NamesAsync("table")).Select(name => name.Split('.')[0]));
        // Twelve indexes carry the plug-in's index prefix across the five tables.
        Assert.Equal(12, (await NamesAsync("index")).Count(name => name.Contains(".IX_ZENDATRA_WalmartMarketplace_")));
        Assert.Contains("WalmartListing.IX_ZENDATRA_WalmartMarketplace_Listing_AccountId_StatusId", await NamesAsync("index"));
        // Two listings for the same account, combination 0 and status, differing only by product,
        // both insert with just these columns, so the other columns must have defaults or accept
        // null.
        for (var i = 0; i < 2; i++)
        {
            await using var insert = db.CreateCommand();
            insert.CommandText = "INSERT INTO WalmartListing (AccountId, ProductId, CombinationId, StatusId, Attempts, CreatedOnUtc, UpdatedOnUtc) VALUES ($account, $product, 0, $status, 0, $now, $now)";
            insert.Parameters.AddWithValue("$account", 1);
            insert.Parameters.AddWithValue("$product", i + 1);
            insert.Parameters.AddWithValue("$status", (int)WalmartListingStatus.Pending);
            insert.Parameters.AddWithValue("$now", DateTime.UtcNow);
            Assert.Equal(1, await insert.ExecuteNonQueryAsync());
        }

        // Target version 0 rolls back every migration by running each Down.
        runner.MigrateDown(0);

        // NamesAsync excludes VersionInfo, so an empty list means all five tables are gone.
        Assert.Empty(await NamesAsync("table"));
    }

    /// <summary>J13: the product panel shows per account the listings or why there are none; hidden without the permission</summary>
    [Fact]
    public async Task ProductPanel()
    {
        await using var f = await PluginFixture.CreateAsync();
        var zone = AdminWidgetZones.ProductDetailsBlock;
        await SignInAdminAsync(f);
        // This product has no Gtin, which produces the ineligibility reason checked below.
        var noGtin = new Product { Name = "No GTIN", Sku = "NO-GTIN", ProductType = ProductType.SimpleProduct, Published = true, VisibleIndividually = true };
        await f.Repo<Product>().InsertAsync(noGtin);

        // The fixture holds one account, so there is one entry; with no listing yet, the entry
        // shows either a reason or nothing.
        var account = Assert.Single(Model<ProductPanelModel>(await InvokeZoneAsync(f, zone, new ProductModel { Id = noGtin.Id })).Accounts);
        Assert.Equal("This product has no GTIN so it cannot be listed on Walmart.", account.IneligibilityReason);
        Assert.Empty(account.Listings);
        account = Assert.Single(Model<ProductPanelModel>(await InvokeZoneAsync(f, zone, new ProductModel { Id = f.Product.Id })).Accounts);
        Assert.Null(account.IneligibilityReason);
        Assert.Empty(account.Listings);

        // Queuing the product creates its listing for the account, which the panel then reports as
        // Pending.
        await f.Manager.EnqueueProductsAsync(f.Account.Id, [f.Product.Id]);
        var model = Model<ProductPanelModel>(await InvokeZoneAsync(f, zone, new ProductModel { Id = f.Product.Id }));
        var listing = Assert.Single(Assert.Single(model.Accounts).Listings);
        // The SKU gets the account's NC- prefix, and the 12-digit GTIN 012345678905 is shown
        // left-padded to 14 digits.
        Assert.Equal((f.Product.Id, "Demo product", "NC-DEMO-SKU-1", "00012345678905", "Pending"),
            (model.ProductId, model.ProductName, listing.Sku, listing.Gtin, listing.Status));

        // Called without a customer, this replaces the administrator, so the same widget call now
        // renders the hidden result.
        await f.Get<IWorkContext>().SetCurrentCustomerAsync();
        AssertHidden(await InvokeZoneAsync(f, zone, new ProductModel { Id = f.Product.Id }));
    }

    /// <summary>J14: the order panel shows an imported order with its lines and nothing for another order</summary>
    [Fact]
    public async Task OrderPanel()
    {
        await using var f = await PluginFixture.CreateAsync();
        var zone = AdminWidgetZones.OrderDetailsBlock;
        await SignInAdminAsync(f);
        // Imports orders from the Walmart app's data through a member reached by reflection; the
        // result is ignored, and exactly one WalmartOrder record must follow.
        await f.CallAsync<object>("ImportAccountOrdersAsync", f.Account, new WalmartRunResult());
        var record = Assert.Single(f.Repo<WalmartOrder>().Table);

        var model = Model<OrderPanelModel>(await InvokeZoneAsync(f, zone, new OrderModel { Id = record.OrderId }));
        // The purchase and customer order ids come from the Walmart app's seeded order data.
        Assert.Equal((record.OrderId, "1800000000001", "2000000000001", "Imported", f.Account.Name),
            (model.OrderId, model.PurchaseOrderId, model.CustomerOrderId, model.ImportStatus, model.AccountName));
        var line = Assert.Single(model.Lines);
        Assert.Equal(("1", "DEMO-SKU-1", 2, 0), (line.LineNumber, line.Sku, line.Quantity, line.QuantityShipped));
        Assert.True(model.CanSendTracking);

        // An order without a WalmartOrder record gets no panel.
        var other = new Order { OrderGuid = Guid.NewGuid(), CustomerId = 1, CreatedOnUtc = DateTime.UtcNow };
        await f.Get<IOrderService>().InsertOrderAsync(other);
        AssertHidden(await InvokeZoneAsync(f, zone, new OrderModel { Id = other.Id }));
    }
}
