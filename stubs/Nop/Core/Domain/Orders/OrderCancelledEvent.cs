// Stand-in for nopCommerce: Nop.Core.Domain.Orders.OrderCancelledEvent.

namespace Nop.Core.Domain.Orders;

/// <summary>
/// Order cancelled event
/// </summary>
public partial class OrderCancelledEvent
{
    /// <summary>
    /// Ctor
    /// </summary>
    /// <param name="order">Order</param>
    public OrderCancelledEvent(Order order)
    {
        Order = order;
    }

    /// <summary>
    /// Order
    /// </summary>
    public Order Order { get; }
}
