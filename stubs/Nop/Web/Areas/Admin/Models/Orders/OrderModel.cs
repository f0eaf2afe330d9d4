// Stand-in for nopCommerce: Nop.Web.Areas.Admin.Models.Orders.OrderModel.

using Nop.Web.Framework.Models;

namespace Nop.Web.Areas.Admin.Models.Orders;

/// <summary>
/// Represents an order model (the admin order page passes it to its widget zones)
/// </summary>
public partial record OrderModel : BaseNopEntityModel;
