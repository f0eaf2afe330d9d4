// Stand-in for nopCommerce: its start (service registration, settings, plugin loading, startups).

using System.Reflection;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Events;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services.Catalog;
using Nop.Services.Cms;
using Nop.Services.Common;
using Nop.Services.Configuration;
using Nop.Services.Customers;
using Nop.Services.Directory;
using Nop.Services.Events;
using Nop.Services.Helpers;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Orders;
using Nop.Services.Plugins;
using Nop.Services.ScheduleTasks;
using Nop.Services.Security;
using Nop.Services.Shipping;
using Nop.Services.Stores;

namespace Nop.Web.Framework.Infrastructure.Extensions;

/// <summary>
/// Represents the start of the nopCommerce stand-in
/// </summary>
public static class NopStandInExtensions
{
    #region Utilities

    /// <summary>
    /// Get the classes that can be made of the assemblies
    /// </summary>
    /// <param name="assemblies">Assemblies</param>
    /// <returns>Types</returns>
    private static IList<Type> GetConcreteTypes(IEnumerable<Assembly> assemblies)
    {
        return assemblies
            .SelectMany(assembly => assembly.GetTypes())
            .Where(type => type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters)
            .ToList();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Add the services of nopCommerce and load the plugins: their classes, settings, event consumers,
    /// schedule tasks and startups
    /// </summary>
    /// <param name="services">Collection of service descriptors</param>
    /// <param name="configuration">Configuration of the application</param>
    /// <param name="pluginAssemblies">Assemblies of the plugins</param>
    /// <returns>Collection of service descriptors</returns>
    public static IServiceCollection AddNopStandIn(this IServiceCollection services, IConfiguration configuration, params Assembly[] pluginAssemblies)
    {
        services.AddHttpContextAccessor();
        services.AddLogging();

        //data: the repositories keep their entries as long as the application lives
        services.AddSingleton(typeof(IRepository<>), typeof(EntityRepository<>));

        //services
        services.AddScoped<IWorkContext, WebWorkContext>();
        services.AddScoped<IEventPublisher, EventPublisher>();
        services.AddScoped<ILogger, DefaultLogger>();
        services.AddScoped<ISettingService, SettingService>();
        services.AddScoped<ILanguageService, LanguageService>();
        services.AddScoped<ILocalizationService, LocalizationService>();
        services.AddScoped<IStoreService, StoreService>();
        services.AddScoped<IStoreMappingService, StoreMappingService>();
        services.AddScoped<IAddressService, AddressService>();
        services.AddScoped<IGenericAttributeService, GenericAttributeService>();
        services.AddScoped<ICountryService, CountryService>();
        services.AddScoped<IStateProvinceService, StateProvinceService>();
        services.AddScoped<ICurrencyService, CurrencyService>();
        services.AddScoped<IMeasureService, MeasureService>();
        services.AddScoped<ICustomerService, CustomerService>();
        services.AddScoped<IProductService, ProductService>();
        services.AddScoped<IProductAttributeService, ProductAttributeService>();
        services.AddScoped<IProductAttributeParser, ProductAttributeParser>();
        services.AddScoped<IProductAttributeFormatter, ProductAttributeFormatter>();
        services.AddScoped<IOrderService, OrderService>();
        services.AddScoped<IOrderProcessingService, OrderProcessingService>();
        services.AddScoped<ICustomNumberFormatter, CustomNumberFormatter>();
        services.AddScoped<IShipmentService, ShipmentService>();
        services.AddScoped<IDateTimeHelper, DateTimeHelper>();
        services.AddScoped<IEncryptionService, EncryptionService>();
        services.AddScoped<IPermissionService, PermissionService>();
        services.AddScoped<IScheduleTaskService, ScheduleTaskService>();
        services.AddScoped<IScheduleTaskRunner, ScheduleTaskRunner>();
        services.AddScoped<IWidgetPluginManager, WidgetPluginManager>();

        //settings of nopCommerce and of the plugins, loaded per scope
        var pluginTypes = GetConcreteTypes(pluginAssemblies);
        var settingTypes = GetConcreteTypes([typeof(NopStandInExtensions).Assembly]).Concat(pluginTypes)
            .Where(type => typeof(ISettings).IsAssignableFrom(type))
            .Distinct();
        foreach (var settingType in settingTypes)
        {
            // Each settings class is loaded with no store id here, so every request gets the
            // values shared by all stores, whereas nopCommerce loads settings for the id of the
            // current store.
            services.AddScoped(settingType, serviceProvider =>
                serviceProvider.GetRequiredService<ISettingService>().LoadSettingAsync(settingType).Result);
        }

        //plugin classes
        foreach (var pluginType in pluginTypes.Where(type => typeof(BasePlugin).IsAssignableFrom(type)))
        {
            services.AddScoped(pluginType);
            if (typeof(IWidgetPlugin).IsAssignableFrom(pluginType))
                services.AddScoped(serviceProvider => (IWidgetPlugin)serviceProvider.GetRequiredService(pluginType));
        }

        //event consumers
        foreach (var consumerType in pluginTypes)
        {
            var consumerInterfaces = consumerType.GetInterfaces()
                .Where(type => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IConsumer<>));
            foreach (var consumerInterface in consumerInterfaces)
                services.AddScoped(consumerInterface, consumerType);
        }

        //schedule tasks
        foreach (var taskType in pluginTypes.Where(type => typeof(IScheduleTask).IsAssignableFrom(type)))
            services.AddScoped(taskType);

        //the plugins' controllers, view components and views
        services.AddMvcCore().ConfigureApplicationPartManager(partManager =>
        {
            foreach (var assembly in pluginAssemblies)
            {
                if (partManager.ApplicationParts.OfType<AssemblyPart>().Any(part => part.Assembly == assembly))
                    continue;

                foreach (var part in ApplicationPartFactory.GetApplicationPartFactory(assembly).GetApplicationParts(assembly))
                    partManager.ApplicationParts.Add(part);
            }
        });

        //startups of the plugins
        var startups = pluginTypes
            .Where(type => typeof(INopStartup).IsAssignableFrom(type))
            .Select(type => (INopStartup)Activator.CreateInstance(type))
            .OrderBy(startup => startup.Order);
        // Only the plugins' startups run, and they run after the fixed registrations above;
        // nopCommerce finds startups in all its assemblies, its own included, and runs them
        // together in one order.
        foreach (var startup in startups)
            startup.ConfigureServices(services, configuration);

        return services;
    }

    #endregion
}
