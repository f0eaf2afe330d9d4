// Stand-in for nopCommerce: Nop.Web.Framework.Infrastructure.AdminWidgetZones.

namespace Nop.Web.Framework.Infrastructure;

/// <summary>
/// Represents default values related to widget zones of the admin area
/// </summary>
public static partial class AdminWidgetZones
{
    /// <summary>
    /// Gets a name of the widget zone displayed in the product details page (admin area)
    /// </summary>
    public static string ProductDetailsBlock => "admin_product_details_block";

    /// <summary>
    /// Gets a name of the widget zone displayed in the order details page (admin area)
    /// </summary>
    public static string OrderDetailsBlock => "admin_order_details_block";
}
