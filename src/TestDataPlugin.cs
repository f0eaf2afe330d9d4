/*
 * Licence check: no licence key exists for this plugin and none is issued. GetLicenseStatusAsync
 * always reports LicenseStatus.Expired, a status the licence check refuses, and
 * GetMessageAboutLicenceAsync always says that the licence is not active. No setting, date or key
 * changes this, so nothing passes the check.
 */
using MelveVo.Plugin.Marketplace.Walmart.Areas.Admin.Components;
using MelveVo.Plugin.Marketplace.Walmart.Domain;
using Nop.Core.Domain.ScheduleTasks;
using Nop.Services.Cms;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Plugins;
using Nop.Services.ScheduleTasks;
using Nop.Web.Framework.Infrastructure;

namespace MelveVo.Plugin.Marketplace.Walmart;

/// <summary>
/// Represents the Walmart Marketplace plugin
/// </summary>
public class TestDataPlugin : BasePlugin, IWidgetPlugin
{
    #region Fields

    /// <summary>
    /// Localization service used to add the plugin's locale resources at install and to remove them
    /// by name prefix at uninstall; it and the two fields below are set once in the constructor and
    /// never reassigned.
    /// </summary>
    protected readonly ILocalizationService _localizationService;
    /// <summary>
    /// Schedule task service; both install and uninstall look tasks up by type name, so the type
    /// string in each ScheduleTasks tuple is what ties a stored task back to this plugin.
    /// </summary>
    protected readonly IScheduleTaskService _scheduleTaskService;
    /// <summary>
    /// Settings service that saves the WalmartMarketplaceSettings defaults at install and deletes
    /// them at uninstall.
    /// </summary>
    protected readonly ISettingService _settingService;

    #endregion

    #region Ctor

    /// <summary>
    /// The constructor stores its three arguments without checks; every member below that uses them
    /// relies on them being non-null.
    /// </summary>
    public TestDataPlugin(ILocalizationService localizationService,
        IScheduleTaskService scheduleTaskService,
        ISettingService settingService)
    {
        _localizationService = localizationService;
        _scheduleTaskService = scheduleTaskService;
        _settingService = settingService;
    }

    #endregion

    #region Utilities

    /// <summary>
    /// Gets the prefix of the resource names of the admin labels
    /// </summary>
    protected static string AdminResourcePrefix => "Admin.MelveVo.Plugin.Marketplace.Walmart.";

    /// <summary>
    /// Gets the prefix of the resource names of the plugin's enum values
    /// </summary>
    protected static string EnumResourcePrefix => $"Enums.{typeof(WalmartListingStatus).Namespace}.";

    /// <summary>
    /// Gets the schedule tasks of the plugin
    /// </summary>
    protected static IList<(string Name, string Type, int Seconds)> ScheduleTasks =>
    [
        WalmartDefaults.ImportOrdersTask,
        WalmartDefaults.SendTrackingTask,
        WalmartDefaults.UploadListingsTask,
        WalmartDefaults.SyncPriceQuantityTask
    ];

    #endregion

    #region Methods

    /// <summary>
    /// Gets the status of the plugin licence
    /// </summary>
    /// <returns>A task that represents the asynchronous operation; the result is always Expired: no licence key exists</returns>
    public Task<LicenseStatus> GetLicenseStatusAsync()
    {
        // Task.FromResult hands back an already completed task, so callers that await it get the
        // status at once, with no I/O and no setting read.
        return Task.FromResult(LicenseStatus.Expired);
    }

    /// <summary>
    /// Gets the message shown while the plugin licence is not active
    /// </summary>
    /// <returns>A task that represents the asynchronous operation; the result contains the message</returns>
    public Task<string> GetMessageAboutLicenceAsync()
    {
        // Fixed English text rather than a locale resource, so it is not translated through the
        // localization service and is not among the resources removed at uninstall.
        return Task.FromResult("The Walmart Marketplace plugin licence is not active. Listing, price and quantity, order and tracking synchronization with Walmart is not available.");
    }

    /// <summary>
    /// Gets widget zones where this widget should be rendered
    /// </summary>
    /// <returns>A task that represents the asynchronous operation; the result contains the widget zones</returns>
    public Task<IList<string>> GetWidgetZonesAsync()
    {
        // Exactly two admin zones, order details and product details; GetWidgetViewComponent has
        // one branch for each, so a zone added to this list also needs a branch there or it
        // resolves to null.
        return Task.FromResult<IList<string>>(new List<string> { AdminWidgetZones.OrderDetailsBlock, AdminWidgetZones.ProductDetailsBlock });
    }

    /// <summary>
    /// Gets a type of a view component for displaying widget
    /// </summary>
    /// <param name="widgetZone">Name of the widget zone</param>
    /// <returns>View component type</returns>
    public Type GetWidgetViewComponent(string widgetZone)
    {
        // A null zone throws ArgumentNullException here, before the comparisons below call Equals
        // on the instance and would fail with a NullReferenceException instead.
        ArgumentNullException.ThrowIfNull(widgetZone);

        // string.Equals without a comparison argument is ordinal and case-sensitive, so the zone
        // name must match the constant character for character.
        if (widgetZone.Equals(AdminWidgetZones.OrderDetailsBlock))
            return typeof(WalmartOrderPanelViewComponent);

        // Same ordinal match for the product page: a zone equal to
        // AdminWidgetZones.ProductDetailsBlock yields WalmartProductPanelViewComponent.
        if (widgetZone.Equals(AdminWidgetZones.ProductDetailsBlock))
            return typeof(WalmartProductPanelViewComponent);

        // Any zone other than the two listed by GetWidgetZonesAsync gets null.
        return null;
    }

    /// <summary>
    /// Install the plugin
    /// </summary>
    /// <returns>A task that represents the asynchronous operation</returns>
    public override async Task InstallAsync()
    {
        // Default settings are saved first. ListingsPerRun defaults to MaxItemsPerFeed times
        // MaxFeedsPerRun, the same product that ProcessBatchAsync uses as its cap on prepared
        // items per run, so the default run size matches that cap; PriceQuantityPerRun takes the
        // price and quantity page size. The defaults include 30 days of log retention, 90 days of
        // buyer-data retention and 5 attempts.
        await _settingService.SaveSettingAsync(new WalmartMarketplaceSettings
        {
            showDebugInfo = false,
            LogRetentionDays = 30,
            MaxAttempts = 5,
            ListingsPerRun = WalmartDefaults.MaxItemsPerFeed * WalmartDefaults.MaxFeedsPerRun,
            PriceQuantityPerRun = WalmartDefaults.PriceQuantityPageSize,
            PiiRetentionDays = 90,
            ApiBaseUrl = string.Empty
        });

        // All resources go in through one add-or-update call, so a reinstall overwrites existing
        // text for a key instead of adding a second one. Several listing messages are partial
        // sentences, starting with ". " or ending with a space or "(", so their spacing and
        // punctuation matter wherever they are joined. Enum keys are built from
        // EnumResourcePrefix, the enum type name and the value name, for example the namespace of
        // WalmartListingStatus followed by WalmartListingStatus.Pending.
        await _localizationService.AddOrUpdateLocaleResourceAsync(new Dictionary<string, string>
        {
            [WalmartDefaults.Locales.ListingProductCombinationNotFound] = "The product attribute combination of this listing no longer exists.",
            [WalmartDefaults.Locales.ListingMissingGtin] = "The product has no GTIN, so it cannot be listed on Walmart.",
            [WalmartDefaults.Locales.ListingFindCatalogFailed] = "The Walmart catalog search failed: ",
            [WalmartDefaults.Locales.ListingGtinNotOnMarketplace] = "No Walmart catalog item has the GTIN ",
            [WalmartDefaults.Locales.ListingGtinMustExistOnMarketplace] = ". The item must exist in the Walmart catalog before it can be listed.",
            [WalmartDefaults.Locales.ListingExistingItemApiOwned] = "The existing Walmart item is managed through another item feed: GTIN ",
            [WalmartDefaults.Locales.ListingExistingItemFeedType] = ", feed type ",
            [WalmartDefaults.Locales.ListingFullReplaceNotAllowed] = ". It may not be replaced by this plugin's item feed.",
            [WalmartDefaults.Locales.ListingPriceError] = "The Walmart price could not be calculated (",
            [WalmartDefaults.Locales.ListingFailedEndParenthesis] = ").",

            [$"{AdminResourcePrefix}Order.Panel"] = "Walmart order",
            [$"{AdminResourcePrefix}Order.Id"] = "Walmart record ID",
            [$"{AdminResourcePrefix}Order.OrderId"] = "Order ID",
            [$"{AdminResourcePrefix}Order.Account"] = "Walmart account",
            [$"{AdminResourcePrefix}Order.PurchaseOrderId"] = "Purchase order ID",
            [$"{AdminResourcePrefix}Order.CustomerOrderId"] = "Customer order ID",
            [$"{AdminResourcePrefix}Order.WalmartStatus"] = "Walmart status",
            [$"{AdminResourcePrefix}Order.MethodCode"] = "Shipping method",
            [$"{AdminResourcePrefix}Order.OrderDate"] = "Order date",
            [$"{AdminResourcePrefix}Order.ShipBy"] = "Ship by",
            [$"{AdminResourcePrefix}Order.DeliverBy"] = "Deliver by",
            [$"{AdminResourcePrefix}Order.Acknowledged"] = "Acknowledged on",
            [$"{AdminResourcePrefix}Order.CancellationRequested"] = "Cancellation requested",
            [$"{AdminResourcePrefix}Order.ImportStatus"] = "Import status",
            [$"{AdminResourcePrefix}Order.TrackingStatus"] = "Tracking status",
            [$"{AdminResourcePrefix}Order.NextTrackingAttemptOn"] = "Next tracking attempt",
            [$"{AdminResourcePrefix}Order.LastError"] = "Last error",
            [$"{AdminResourcePrefix}Order.PiiDeletedOn"] = "Buyer data removed on",
            [$"{AdminResourcePrefix}Order.CanSendTracking"] = "Tracking is sent to Walmart",
            [$"{AdminResourcePrefix}Order.LogCount"] = "Log records",
            [$"{AdminResourcePrefix}Order.Lines.LineNumber"] = "Line",
            [$"{AdminResourcePrefix}Order.Lines.Sku"] = "SKU",
            [$"{AdminResourcePrefix}Order.Lines.LineStatus"] = "Line status",
            [$"{AdminResourcePrefix}Order.Lines.Quantity"] = "Quantity",
            [$"{AdminResourcePrefix}Order.Lines.QuantityShipped"] = "Shipped",
            [$"{AdminResourcePrefix}Order.Lines.QuantityCancelled"] = "Cancelled",
            [$"{AdminResourcePrefix}Order.Lines.QuantitySent"] = "Tracking sent",
            [$"{AdminResourcePrefix}Order.Lines.IntentToCancel"] = "Buyer asked to cancel",

            [$"{AdminResourcePrefix}Product.Panel"] = "Walmart",
            [$"{AdminResourcePrefix}Product.ProductId"] = "Product ID",
            [$"{AdminResourcePrefix}Product.ProductName"] = "Product",
            [$"{AdminResourcePrefix}Product.LogCount"] = "Log records",
            [$"{AdminResourcePrefix}Product.Account"] = "Walmart account",
            [$"{AdminResourcePrefix}Product.NotListed"] = "The product is not listed for this account yet.",
            [$"{AdminResourcePrefix}Product.Listing.Sku"] = "SKU",
            [$"{AdminResourcePrefix}Product.Listing.CombinationId"] = "Combination ID",
            [$"{AdminResourcePrefix}Product.Listing.Gtin"] = "GTIN",
            [$"{AdminResourcePrefix}Product.Listing.Wpid"] = "WPID",
            [$"{AdminResourcePrefix}Product.Listing.Status"] = "Status",
            [$"{AdminResourcePrefix}Product.Listing.InFeed"] = "In a feed",
            [$"{AdminResourcePrefix}Product.Listing.PublishedStatus"] = "Published status",
            [$"{AdminResourcePrefix}Product.Listing.LifecycleStatus"] = "Lifecycle status",
            [$"{AdminResourcePrefix}Product.Listing.LastPrice"] = "Last price",
            [$"{AdminResourcePrefix}Product.Listing.LastQuantity"] = "Last quantity",
            [$"{AdminResourcePrefix}Product.Listing.Attempts"] = "Attempts",
            [$"{AdminResourcePrefix}Product.Listing.NextAttemptOn"] = "Next attempt",
            [$"{AdminResourcePrefix}Product.Listing.SubmittedOn"] = "Submitted on",
            [$"{AdminResourcePrefix}Product.Listing.LastStatusCheck"] = "Status checked on",
            [$"{AdminResourcePrefix}Product.Listing.UpdatedOn"] = "Updated on",
            [$"{AdminResourcePrefix}Product.Listing.LastError"] = "Last error",
            [$"{AdminResourcePrefix}Product.Listing.LastReasons"] = "Reasons",

            [$"{EnumResourcePrefix}{nameof(WalmartListingStatus)}.{WalmartListingStatus.Pending}"] = "Pending",
            [$"{EnumResourcePrefix}{nameof(WalmartListingStatus)}.{WalmartListingStatus.Submitted}"] = "Submitted",
            [$"{EnumResourcePrefix}{nameof(WalmartListingStatus)}.{WalmartListingStatus.Published}"] = "Published",
            [$"{EnumResourcePrefix}{nameof(WalmartListingStatus)}.{WalmartListingStatus.NotPublished}"] = "Not published",
            [$"{EnumResourcePrefix}{nameof(WalmartListingStatus)}.{WalmartListingStatus.Error}"] = "Error",
            [$"{EnumResourcePrefix}{nameof(WalmartListingStatus)}.{WalmartListingStatus.Abandoned}"] = "Abandoned",
            [$"{EnumResourcePrefix}{nameof(WalmartListingStatus)}.{WalmartListingStatus.Skipped}"] = "Skipped",
            [$"{EnumResourcePrefix}{nameof(WalmartListingStatus)}.{WalmartListingStatus.Removed}"] = "Removed",
            [$"{EnumResourcePrefix}{nameof(WalmartOrderImportStatus)}.{WalmartOrderImportStatus.Imported}"] = "Imported",
            [$"{EnumResourcePrefix}{nameof(WalmartOrderImportStatus)}.{WalmartOrderImportStatus.Skipped}"] = "Skipped",
            [$"{EnumResourcePrefix}{nameof(WalmartOrderImportStatus)}.{WalmartOrderImportStatus.Error}"] = "Error",
            [$"{EnumResourcePrefix}{nameof(WalmartOrderImportStatus)}.{WalmartOrderImportStatus.Failed}"] = "Failed",
            [$"{EnumResourcePrefix}{nameof(WalmartTrackingStatus)}.{WalmartTrackingStatus.NotRequired}"] = "Not required",
            [$"{EnumResourcePrefix}{nameof(WalmartTrackingStatus)}.{WalmartTrackingStatus.WaitingForShipment}"] = "Waiting for shipment",
            [$"{EnumResourcePrefix}{nameof(WalmartTrackingStatus)}.{WalmartTrackingStatus.Pending}"] = "Pending",
            [$"{EnumResourcePrefix}{nameof(WalmartTrackingStatus)}.{WalmartTrackingStatus.Sent}"] = "Sent",
            [$"{EnumResourcePrefix}{nameof(WalmartTrackingStatus)}.{WalmartTrackingStatus.Failed}"] = "Failed",
            [$"{EnumResourcePrefix}{nameof(WalmartTrackingStatus)}.{WalmartTrackingStatus.Abandoned}"] = "Abandoned",
            [$"{EnumResourcePrefix}{nameof(WalmartTrackingStatus)}.{WalmartTrackingStatus.NotApplicable}"] = "Not applicable",
            [$"{EnumResourcePrefix}{nameof(WalmartTrackingStatus)}.{WalmartTrackingStatus.NotReady}"] = "Not ready"
        });

        // Each tuple gives the task name, the task type name that serves as its lookup key, and
        // the run interval in seconds.
        foreach (var (name, type, seconds) in ScheduleTasks)
        {
            // A task whose type already exists is skipped, so a reinstall does not create a second
            // copy and leaves any interval or enabled flag an admin changed as it is.
            if (await _scheduleTaskService.GetTaskByTypeAsync(type) is not null)
                continue;

            // New tasks start enabled with StopOnError false, so a run that throws does not
            // disable the task; LastEnabledUtc is stamped with the install time.
            await _scheduleTaskService.InsertTaskAsync(new ScheduleTask
            {
                Name = name,
                Type = type,
                Seconds = seconds,
                Enabled = true,
                LastEnabledUtc = DateTime.UtcNow,
                StopOnError = false
            });
        }

        // The base install runs only after settings, resources and schedule tasks are in place; if
        // an earlier step throws, it is not reached.
        await base.InstallAsync();
    }

    /// <summary>
    /// Uninstall the plugin
    /// </summary>
    /// <returns>A task that represents the asynchronous operation</returns>
    public override async Task UninstallAsync()
    {
        // Deleting the settings object removes every WalmartMarketplaceSettings value, including
        // any an admin changed after install.
        await _settingService.DeleteSettingAsync<WalmartMarketplaceSettings>();

        // Locale resources are removed by name prefix in three calls; any resource whose name
        // starts with one of these prefixes is removed, not only those this install added.
        await _localizationService.DeleteLocaleResourcesAsync(WalmartDefaults.ResourcePrefix);
        // The admin prefix covers every Order and Product panel label added at install, since each
        // of those keys was built from this same prefix.
        await _localizationService.DeleteLocaleResourcesAsync(AdminResourcePrefix);
        // Enum keys were built from this same prefix at install, so this one call removes the
        // labels of all three status enums.
        await _localizationService.DeleteLocaleResourcesAsync(EnumResourcePrefix);

        // Only the type name is needed, because tasks are found by type; a task renamed in the
        // admin area is still found and removed.
        foreach (var (_, type, _) in ScheduleTasks)
        {
            // Returns null when no task of this type exists, for example after one was deleted by
            // hand.
            var task = await _scheduleTaskService.GetTaskByTypeAsync(type);
            // The null check keeps a missing task from being passed to DeleteTaskAsync; uninstall
            // carries on with the next type.
            if (task is not null)
                await _scheduleTaskService.DeleteTaskAsync(task);
        }

        // The base uninstall runs last, after the plugin's settings, resources and schedule tasks
        // have been removed.
        await base.UninstallAsync();
    }

    /// <summary>
    /// Gets a value indicating whether to hide this plugin on the widget list page in the admin area
    /// </summary>
    public bool HideInWidgetList => false;

    #endregion
}
