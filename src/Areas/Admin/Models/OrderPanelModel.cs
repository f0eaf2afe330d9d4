/*
 * Carries one marketplace order's details to the admin order panel as plain settable records.
 * OrderPanelModel holds the order-level identifiers, dates, status texts and flags, and owns a
 * list of OrderPanelLineModel rows, one per order line. Neither type computes anything: whatever
 * fills them sets every value.
 */
using System;
using System.Collections.Generic;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Marketplace.Walmart.Areas.Admin.Models;

/// <summary>Detail panel for one Walmart order.</summary>
public record OrderPanelModel : BaseNopEntityModel
{
    public int OrderId { get; set; }

    /// <summary>
    /// nopCommerce resolves each attribute key through its locale resources to the label shown
    /// beside the field.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Order.Account")]
    public string AccountName { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Order.PurchaseOrderId")]
    public string PurchaseOrderId { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Order.CustomerOrderId")]
    public string CustomerOrderId { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Order.WalmartStatus")]
    public string WalmartStatus { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Order.MethodCode")]
    public string MethodCode { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Order.OrderDate")]
    public DateTime? OrderDate { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Order.ShipBy")]
    public DateTime? ShipBy { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Order.DeliverBy")]
    public DateTime? DeliverBy { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Order.Acknowledged")]
    public DateTime? AcknowledgedOn { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Order.CancellationRequested")]
    public bool CancellationRequested { get; set; }

    /// <summary>
    /// This numeric status has no label attribute and sits beside its display text ImportStatus;
    /// nothing here checks that the two agree.
    /// </summary>
    public int ImportStatusId { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Order.ImportStatus")]
    public string ImportStatus { get; set; }

    public int TrackingStatusId { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Order.TrackingStatus")]
    public string TrackingStatus { get; set; }

    public DateTime? NextTrackingAttemptOn { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Order.LastError")]
    public string LastError { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Order.PiiDeletedOn")]
    public DateTime? PiiDeletedOn { get; set; }

    /// <summary>
    /// Starts as an empty list, so an untouched model enumerates zero lines instead of throwing on
    /// null.
    /// </summary>
    public IList<OrderPanelLineModel> Lines { get; set; } = new List<OrderPanelLineModel>();

    /// <summary>
    /// A plain flag: the model does no check of its own on tracking status or lines.
    /// </summary>
    public bool CanSendTracking { get; set; }

    public int LogCount { get; set; }
}

public record OrderPanelLineModel : BaseNopModel
{
    /// <summary>
    /// The line number is text, so sorting by it puts "10" before "2".
    /// </summary>
    public string LineNumber { get; set; }
    public string Sku { get; set; }
    public string LineStatus { get; set; }
    /// <summary>
    /// The model keeps no relation between these counts, and each is stored exactly as set.
    /// </summary>
    public int Quantity { get; set; }
    public int QuantityShipped { get; set; }
    public int QuantityCancelled { get; set; }
    public int QuantitySent { get; set; }
    public bool IntentToCancel { get; set; }
}
