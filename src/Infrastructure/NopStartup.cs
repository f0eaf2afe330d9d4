using MelveVo.Plugin.Marketplace.Walmart.Areas.Admin.Factories;
using MelveVo.Plugin.Marketplace.Walmart.Logger;
using MelveVo.Plugin.Marketplace.Walmart.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Infrastructure;

namespace MelveVo.Plugin.Marketplace.Walmart.Infrastructure;

/// <summary>
/// Represents object for the configuring services on application startup
/// </summary>
public class NopStartup : INopStartup
{
    /// <summary>
    /// Add and configure any of the middleware
    /// </summary>
    /// <param name="services">Collection of service descriptors</param>
    /// <param name="configuration">Configuration of the application</param>
    public void ConfigureServices(IServiceCollection services, IConfiguration configuration)
    {
        services.AddHttpClient<WalmartHttpClient>();

        services.AddScoped<ZENDATRALogger>();
        services.AddScoped<TestDataPlugin>();
        services.AddScoped<WalmartAccountService>();
        services.AddScoped<WalmartListingService>();
        services.AddScoped<WalmartOrderService>();
        services.AddScoped<WalmartLogService>();
        services.AddScoped<WalmartListingBuilder>();
        services.AddScoped<WalmartManager>();
        services.AddScoped<WalmartModelFactory>();
    }

    /// <summary>
    /// Configure the using of added middleware
    /// </summary>
    /// <param name="application">Builder for configuring an application's request pipeline</param>
    public void Configure(IApplicationBuilder application)
    {
        //the plugin adds nothing to the request pipeline
    }

    /// <summary>
    /// Gets order of this startup configuration implementation
    /// </summary>
    public int Order => 3000;
}
