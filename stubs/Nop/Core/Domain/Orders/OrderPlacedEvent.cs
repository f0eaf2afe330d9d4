// Stand-in for nopCommerce: Nop.Core.Domain.Orders.OrderPlacedEvent.

namespace Nop.Core.Domain.Orders;

/// <summary>
/// Order placed event
/// </summary>
public partial class OrderPlacedEvent
{
    /// <summary>
    /// Ctor
    /// </summary>
    /// <param name="order">Order</param>
    public OrderPlacedEvent(Order order)
    {
        Order = order;
    }

    /// <summary>
    /// Order
    /// </summary>
    public Order Order { get; }
}
