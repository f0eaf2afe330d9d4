// Stand-in for nopCommerce: Nop.Services.Orders.ICustomNumberFormatter.

using Nop.Core.Domain.Orders;

namespace Nop.Services.Orders;

/// <summary>
/// Custom number formatter interface
/// </summary>
public partial interface ICustomNumberFormatter
{
    /// <summary>
    /// Generate the custom order number
    /// </summary>
    /// <param name="order">Order</param>
    /// <returns>Custom order number</returns>
    string GenerateOrderCustomNumber(Order order);
}
