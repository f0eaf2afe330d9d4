/*
 * Holds the filter criteria an admin submits when searching the Walmart plugin logs, along with
 * the dropdown options for account, log type and log level. Paging fields come from
 * BaseSearchModel. Each label is resolved from a locale resource key. The nullable date and
 * integer fields use editor templates that allow an empty value.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Marketplace.Walmart.Areas.Admin.Models;

public record LogSearchModel : BaseSearchModel
{
    /// <summary>
    /// The option lists start empty rather than null, so they exist before any caller fills them.
    /// </summary>
    public LogSearchModel()
    {
        AvailableAccounts = [];
        AvailableLogTypes = [];
        AvailableLogLevels = [];
    }

    #region Properties

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Log.Search.CreatedFrom")]
    [UIHint("DateNullable")]
    public DateTime? CreatedFrom { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Log.Search.CreatedTo")]
    [UIHint("DateNullable")]
    public DateTime? CreatedTo { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Log.Search.Account")]
    public int AccountId { get; set; }
    public IList<SelectListItem> AvailableAccounts { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Log.Search.LogType")]
    public int LogTypeId { get; set; }
    public IList<SelectListItem> AvailableLogTypes { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Log.Search.LogLevel")]
    public int LogLevelId { get; set; }
    public IList<SelectListItem> AvailableLogLevels { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Log.Search.OrderId")]
    [UIHint("Int32Nullable")]
    public int? OrderId { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Log.Search.ProductId")]
    [UIHint("Int32Nullable")]
    public int? ProductId { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Log.Search.SearchText")]
    public string SearchText { get; set; }

    #endregion
}
