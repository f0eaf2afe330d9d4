/*
 * Renders a Walmart summary panel on the admin order-details page, but only for orders that have a
 * Walmart record. Cheap checks on the widget zone and model run first, then the permission check,
 * then the lookup of the Walmart order. If any of them fails, the panel renders as empty content.
 * Otherwise the component loads the order's account and line items, converts its UTC dates to the
 * current user's time, and works out whether tracking can be sent. The current customer's saved
 * choice to collapse the block is passed to the view through ViewBag.
 */
using System.Runtime.CompilerServices;
using MelveVo.Plugin.Marketplace.Walmart.Areas.Admin.Factories;
using MelveVo.Plugin.Marketplace.Walmart.Areas.Admin.Models;
using MelveVo.Plugin.Marketplace.Walmart.Domain;
using MelveVo.Plugin.Marketplace.Walmart.Services;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Services.Common;
using Nop.Services.Helpers;
using Nop.Services.Localization;
using Nop.Services.Security;
using Nop.Web.Areas.Admin.Models.Orders;
using Nop.Web.Framework.Components;
using Nop.Web.Framework.Infrastructure;

namespace MelveVo.Plugin.Marketplace.Walmart.Areas.Admin.Components;

/// <summary>
/// Walmart panel shown on the admin order-details page when the order was imported from Walmart
/// </summary>
public class WalmartOrderPanelViewComponent : NopViewComponent
{
    #region Fields

    protected readonly IDateTimeHelper _dateTimeHelper;
    protected readonly IGenericAttributeService _genericAttributeService;
    protected readonly ILocalizationService _localizationService;
    protected readonly IPermissionService _permissionService;
    protected readonly IWorkContext _workContext;
    protected readonly WalmartAccountService _accountService;
    protected readonly WalmartLogService _logService;
    protected readonly WalmartOrderService _walmartOrderService;

    #endregion

    #region Ctor

    public WalmartOrderPanelViewComponent(IDateTimeHelper dateTimeHelper,
        IGenericAttributeService genericAttributeService,
        ILocalizationService localizationService,
        IPermissionService permissionService,
        IWorkContext workContext,
        WalmartAccountService accountService,
        WalmartLogService logService,
        WalmartOrderService walmartOrderService)
    {
        _dateTimeHelper = dateTimeHelper;
        _genericAttributeService = genericAttributeService;
        _localizationService = localizationService;
        _permissionService = permissionService;
        _workContext = workContext;
        _accountService = accountService;
        _logService = logService;
        _walmartOrderService = walmartOrderService;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Invokes the view component
    /// </summary>
    /// <param name="widgetZone">Widget zone name</param>
    /// <param name="additionalData">Additional data passed to the view</param>
    /// <returns>View component result</returns>
    public async Task<IViewComponentResult> InvokeAsync(string widgetZone, object additionalData)
    {
        // Empty content makes the widget render nothing in other zones and for an unsaved order
        // whose Id is still 0. The type pattern also binds orderModel for the lookups below.
        if (!widgetZone.Equals(AdminWidgetZones.OrderDetailsBlock) || additionalData is not OrderModel orderModel || orderModel.Id == 0)
            return Content(string.Empty);

        // The permission lookup runs after the zone and model checks, so other widget zones never
        // reach it.
        if (!await _permissionService.AuthorizeAsync(WalmartPermissionProvider.Marketplace))
            return Content(string.Empty);

        // The Walmart record is keyed by the store order id. A null result means the order was not
        // imported from Walmart, so no panel is shown.
        var order = await _walmartOrderService.GetByOrderIdAsync(orderModel.Id);
        if (order is null)
            return Content(string.Empty);

        // The account can be missing. In that case AccountName stays null and CanSendTracking
        // becomes false, so the panel still renders.
        var account = await _accountService.GetAccountByIdAsync(order.AccountId);
        var items = await _walmartOrderService.GetItemsAsync(order.Id);

        // NextTrackingAttemptOn is filled only when the tracking status is Failed. CanSendTracking
        // needs three things: the account uploads tracking, the tracking status is not
        // NotApplicable, and the user holds App permission. Because && short-circuits, the App
        // permission is checked only when the first two already hold. Lines is a flat projection
        // of each item's quantities and status, so each item gives one row.
        var model = new OrderPanelModel
        {
            Id = order.Id,
            OrderId = order.OrderId,
            AccountName = account is null ? null : WalmartModelFactory.GetAccountDisplayName(account),

            PurchaseOrderId = order.PurchaseOrderId,
            CustomerOrderId = order.CustomerOrderId,
            WalmartStatus = order.WalmartStatus,
            MethodCode = order.MethodCode,
            OrderDate = await ConvertDateTimeAsync(order.OrderDateUtc),
            ShipBy = await ConvertDateTimeAsync(order.EstimatedShipDateUtc),
            DeliverBy = await ConvertDateTimeAsync(order.EstimatedDeliveryDateUtc),
            AcknowledgedOn = await ConvertDateTimeAsync(order.AcknowledgedOnUtc),

            CancellationRequested = order.CancellationRequested,

            ImportStatusId = order.ImportStatusId,
            ImportStatus = await _localizationService.GetLocalizedEnumAsync(order.ImportStatus),
            TrackingStatusId = order.TrackingStatusId,
            TrackingStatus = await _localizationService.GetLocalizedEnumAsync(order.TrackingStatus),
            NextTrackingAttemptOn = order.TrackingStatus == WalmartTrackingStatus.Failed
                ? await ConvertDateTimeAsync(order.NextTrackingAttemptOnUtc)
                : null,
            LastError = order.LastError,
            PiiDeletedOn = await ConvertDateTimeAsync(order.PiiDeletedOnUtc),

            Lines = items.Select(item => new OrderPanelLineModel
            {
                LineNumber = item.LineNumber,
                Sku = item.Sku,
                LineStatus = item.LineStatus,
                Quantity = item.Quantity,
                QuantityShipped = item.QuantityShipped,
                QuantityCancelled = item.QuantityCancelled,
                QuantitySent = item.QuantitySent,
                IntentToCancel = item.IntentToCancel
            }).ToList(),

            CanSendTracking = (account?.UploadTracking ?? false)
                && order.TrackingStatus != WalmartTrackingStatus.NotApplicable
                && await _permissionService.AuthorizeAsync(WalmartPermissionProvider.App),
            LogCount = await _logService.CountByOrderAsync(order.OrderId)
        };

        // The collapse flag is stored per customer as a generic attribute under the HideOrderBlock
        // key. Each admin therefore keeps their own expanded or collapsed state.
        ViewBag.HideBlock = await _genericAttributeService.GetAttributeAsync<bool>(await _workContext.GetCurrentCustomerAsync(),
            WalmartDefaults.HideOrderBlock);

        return View(WalmartDefaults.OrderPanelViewPath, model);

        // Null dates such as AcknowledgedOnUtc or PiiDeletedOnUtc pass through as null. Any
        // non-null value is converted as UTC whatever its Kind says.
        async Task<DateTime?> ConvertDateTimeAsync(DateTime? value)
        {
            return value is null ? null : await _dateTimeHelper.ConvertToUserTimeAsync(value.Value, DateTimeKind.Utc);
        }
    }

    #endregion
}
