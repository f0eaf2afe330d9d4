/*
 * Holds the filter criteria for an admin search of Walmart orders, on top of the paging fields
 * that BaseSearchModel supplies. Each integer filter id is paired with a list of select items for
 * its dropdown. The constructor starts those lists empty, so a view can render before they are
 * filled. The nullable order id and date properties let a filter stay unset.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Marketplace.Walmart.Areas.Admin.Models;

public record WalmartOrderSearchModel : BaseSearchModel
{
    #region Ctor

    public WalmartOrderSearchModel()
    {
        AvailableAccounts = new List<SelectListItem>();
        AvailableImportStatuses = new List<SelectListItem>();
        AvailableTrackingStatuses = new List<SelectListItem>();
    }

    #endregion

    #region Properties

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Order.Search.Account")]
    public int AccountId { get; set; }

    public IList<SelectListItem> AvailableAccounts { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Order.Search.ImportStatus")]
    public int ImportStatusId { get; set; }

    public IList<SelectListItem> AvailableImportStatuses { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Order.Search.TrackingStatus")]
    public int TrackingStatusId { get; set; }

    public IList<SelectListItem> AvailableTrackingStatuses { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Order.Search.WalmartOrderId")]
    public string? WalmartOrderId { get; set; }

    /// <summary>
    /// The Int32Nullable editor template lets this field be left blank, which binds as null.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Order.Search.OrderId")]
    [UIHint("Int32Nullable")]
    public int? OrderId { get; set; }

    /// <summary>
    /// A null value means no lower date bound was entered.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Order.Search.OrderedFrom")]
    [UIHint("DateNullable")]
    public DateTime? OrderedFrom { get; set; }

    /// <summary>
    /// A null value means no upper date bound was entered.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Order.Search.OrderedTo")]
    [UIHint("DateNullable")]
    public DateTime? OrderedTo { get; set; }

    /// <summary>
    /// This is a non-nullable bool, so unlike the nullable filters it always has a value, and it is
    /// false when not posted.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Order.Search.CancellationRequested")]
    public bool CancellationRequested { get; set; }

    #endregion
}
