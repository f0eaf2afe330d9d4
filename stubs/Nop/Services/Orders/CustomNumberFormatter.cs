// Stand-in for nopCommerce: Nop.Services.Orders.CustomNumberFormatter.

using System.Globalization;
using Nop.Core.Domain.Orders;

namespace Nop.Services.Orders;

/// <summary>
/// Custom number formatter: without a mask, the custom order number is the order identifier
/// </summary>
public partial class CustomNumberFormatter : ICustomNumberFormatter
{
    #region Methods

    /// <summary>
    /// Generate the custom order number
    /// </summary>
    /// <param name="order">Order</param>
    /// <returns>Custom order number</returns>
    public virtual string GenerateOrderCustomNumber(Order order)
    {
        ArgumentNullException.ThrowIfNull(order);

        return order.Id.ToString(CultureInfo.InvariantCulture);
    }

    #endregion
}
