/*
 * Paged grid result of WalmartOrderModel rows, adding no members.
 */
using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Marketplace.Walmart.Areas.Admin.Models;

public record WalmartOrderListModel : BasePagedListModel<WalmartOrderModel>;
