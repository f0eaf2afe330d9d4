// Stand-in for nopCommerce: Nop.Core.Domain.Orders.OrderStatus.

namespace Nop.Core.Domain.Orders;

/// <summary>
/// Represents an order status enumeration
/// </summary>
public enum OrderStatus
{
    /// <summary>
    /// Processing
    /// </summary>
    Processing = 20,

    /// <summary>
    /// Complete
    /// </summary>
    Complete = 30,

    /// <summary>
    /// Cancelled
    /// </summary>
    Cancelled = 40
}
