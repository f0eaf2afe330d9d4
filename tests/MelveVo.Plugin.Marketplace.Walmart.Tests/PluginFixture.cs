/*
 * Builds a full test environment for each test. It starts the WalmartApi app on a free local port
 * and builds a nopCommerce service container over the plug-in's assembly. It then seeds the
 * catalogue data the plug-in needs, installs the plug-in, points its API base URL at the running
 * app and inserts one active account. Tests resolve services through Get and Repo, which share one
 * scope, so repositories and the current customer stay consistent within a test. CallAsync reaches
 * WalmartManager members by reflection, and disposal tears down the scope, the root provider and
 * the web app in that order.
 */
using System.Collections.Concurrent;
using System.Reflection;
using MelveVo.Plugin.Marketplace.Walmart;
using MelveVo.Plugin.Marketplace.Walmart.Domain;
using MelveVo.Plugin.Marketplace.Walmart.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Stores;
using Nop.Data;
using Nop.Services.Configuration;
using Nop.Web.Framework.Infrastructure.Extensions;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MelveVo.Plugin.Marketplace.Walmart.Tests;

/// <summary>
/// The plug-in as nopCommerce (the stand-in) loads it: installed, with a store, USD, the US, one product and one
/// Walmart account pointed at an in-process Walmart stand-in
/// </summary>
public sealed class PluginFixture : IAsyncDisposable
{
    /// <summary>
    /// The running Walmart API app; it binds port 0, so its real address is known only from Urls
    /// after StartAsync.
    /// </summary>
    public WebApplication Walmart { get; private set; }
    public ServiceProvider Root { get; private set; }
    public IServiceScope Scope { get; private set; }
    public WalmartAccount Account { get; private set; }
    public Product Product { get; private set; }

    /// <summary>
    /// Every resolution goes through the one fixture scope, so scoped services such as repositories
    /// are the same instances throughout a test.
    /// </summary>
    public T Get<T>() => Scope.ServiceProvider.GetRequiredService<T>();
    public IRepository<T> Repo<T>() where T : Nop.Core.BaseEntity => Get<IRepository<T>>();
    public WalmartManager Manager => Get<WalmartManager>();
    /// <summary>
    /// Resolved from the Walmart app's own container, not the nopCommerce one; tests edit its Data
    /// to arrange answers and read Requests to see what was sent.
    /// </summary>
    public WalmartApi.StandInStore WalmartStore => Walmart.Services.GetRequiredService<WalmartApi.StandInStore>();

    /// <summary>Starts the stand-ins, seeds the store and installs the plug-in</summary>
    /// <param name="walmartData">State of the Walmart stand-in; null: its data.json</param>
    public static async Task<PluginFixture> CreateAsync(string walmartData = null)
    {
        // The price-alert map cleared below is static, so it outlives each fixture; the
        // assembly-wide setting that disables test parallelization keeps fixtures from overlapping
        // while they share it.
        var fixture = new PluginFixture();
        // Port 0 lets the operating system pick a free port, so fixtures don't compete for a fixed
        // one; the Warning log level keeps test output short.
        fixture.Walmart = WalmartApi.Program.Build(["--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning"], walmartData);
        await fixture.Walmart.StartAsync();

        var configuration = new ConfigurationBuilder().Build();
        var services = new ServiceCollection();
        services.AddSingleton<IConfiguration>(configuration);
        services.AddNopStandIn(configuration, typeof(WalmartDefaults).Assembly);
        fixture.Root = services.BuildServiceProvider();
        // The scope lives until DisposeAsync; resolving from Root instead would give other scoped
        // instances than the ones the tests inspect.
        fixture.Scope = fixture.Root.CreateScope();

        //each fixture starts with account ids from 1: forget the price alerts of earlier ones
        ((ConcurrentDictionary<int, DateTime>)typeof(WalmartManager)
            .GetField("_priceAlertLoggedUtc", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();

        await fixture.Repo<Language>().InsertAsync(new Language { Name = "English", LanguageCulture = "en-US", Published = true });
        await fixture.Repo<Store>().InsertAsync(new Store { Name = "Store", Url = "http://localhost/" });
        await fixture.Repo<CustomerRole>().InsertAsync(new CustomerRole { Name = "Registered", SystemName = NopCustomerDefaults.RegisteredRoleName, Active = true, IsSystemRole = true });
        var usd = new Currency { Name = "US Dollar", CurrencyCode = "USD", Rate = 1 };
        await fixture.Repo<Currency>().InsertAsync(usd);
        // The currency is inserted first so that usd.Id holds its generated key before it becomes
        // the primary store currency.
        await fixture.Get<ISettingService>().SaveSettingAsync(new CurrencySettings { PrimaryStoreCurrencyId = usd.Id });
        var us = new Country { Name = "United States", TwoLetterIsoCode = "US", ThreeLetterIsoCode = "USA" };
        await fixture.Repo<Country>().InsertAsync(us);
        // Inserted after the country for the same reason: CountryId needs the generated us.Id.
        await fixture.Repo<StateProvince>().InsertAsync(new StateProvince { CountryId = us.Id, Name = "Arkansas", Abbreviation = "AR", Published = true });

        // This SKU plus the account's prefix gives NC-DEMO-SKU-1 on Walmart, and the 12-digit GTIN
        // appears in the tests padded to 14 digits as 00012345678905.
        fixture.Product = new Product
        {
            Name = "Demo product", Sku = "DEMO-SKU-1", Gtin = "012345678905", Price = 10m, StockQuantity = 20, Weight = 2m,
            ProductType = ProductType.SimpleProduct, ManageInventoryMethod = ManageInventoryMethod.ManageStock,
            Published = true, VisibleIndividually = true, IsShipEnabled = true, OrderMaximumQuantity = 10000,
            CreatedOnUtc = DateTime.UtcNow, UpdatedOnUtc = DateTime.UtcNow
        };
        await fixture.Repo<Product>().InsertAsync(fixture.Product);

        // Installation comes before loading the settings because it saves their defaults;
        // ApiBaseUrl is then overwritten with the app's bound address so the plug-in's HTTP calls
        // reach it.
        await fixture.Get<TestDataPlugin>().InstallAsync();
        var settings = await fixture.Get<ISettingService>().LoadSettingAsync<WalmartMarketplaceSettings>();
        settings.ApiBaseUrl = fixture.Walmart.Urls.First();
        await fixture.Get<ISettingService>().SaveSettingAsync(settings);

        // The client id and secret match credentials the Walmart app accepts; one test changes the
        // secret to see the rejection.
        fixture.Account = new WalmartAccount
        {
            Name = "Demo seller", Active = true, StoreId = 0, ClientId = "demo-client", ClientSecret = "demo-secret",
            ProductKey = ProductKey.Sku, SkuPrefix = "NC-", DefaultShippingWeight = 1m, UploadPrices = true, UploadQuantities = true,
            ImportOrders = true, ImportOrdersFromUtc = DateTime.UtcNow.AddDays(-30), UploadTracking = true,
            DefaultCarrier = "UPS", CancelOnWalmart = true, AcceptCancellationRequests = true, CreatedOnUtc = DateTime.UtcNow
        };
        await fixture.Repo<WalmartAccount>().InsertAsync(fixture.Account);

        return fixture;
    }

    /// <summary>Calls a member of WalmartManager that its public runs call behind the licence check</summary>
    public async Task<T> CallAsync<T>(string method, params object[] arguments)
    {
        // Both public and non-public instance methods are searched. An exception thrown
        // synchronously by the method arrives wrapped in TargetInvocationException, while a fault
        // of the returned task is rethrown by the await.
        var task = (Task)typeof(WalmartManager).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
            .Invoke(Manager, arguments);
        await task;
        // Task<T> is invariant, so a method returning a plain Task, or a Task of another type,
        // yields default; CallAsync<object> is how callers ignore a result.
        return task is Task<T> result ? result.Result : default;
    }

    public async ValueTask DisposeAsync()
    {
        // The scope is disposed before the root provider that created it, and the Walmart app goes
        // last.
        Scope.Dispose();
        await Root.DisposeAsync();
        await Walmart.DisposeAsync();
    }
}
