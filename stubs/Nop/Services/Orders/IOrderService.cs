// Stand-in for nopCommerce: Nop.Services.Orders.IOrderService.

using Nop.Core.Domain.Orders;

namespace Nop.Services.Orders;

/// <summary>
/// Order service interface
/// </summary>
public partial interface IOrderService
{
    #region Orders

    /// <summary>
    /// Gets an order
    /// </summary>
    /// <param name="orderId">The order identifier</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the order</returns>
    Task<Order> GetOrderByIdAsync(int orderId);

    /// <summary>
    /// Inserts an order
    /// </summary>
    /// <param name="order">Order</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    Task InsertOrderAsync(Order order);

    /// <summary>
    /// Updates the order
    /// </summary>
    /// <param name="order">The order</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    Task UpdateOrderAsync(Order order);

    #endregion

    #region Order items

    /// <summary>
    /// Gets the order items of an order
    /// </summary>
    /// <param name="orderId">Order identifier</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the order items</returns>
    Task<IList<OrderItem>> GetOrderItemsAsync(int orderId);

    /// <summary>
    /// Inserts an order item
    /// </summary>
    /// <param name="orderItem">Order item</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    Task InsertOrderItemAsync(OrderItem orderItem);

    #endregion

    #region Order notes

    /// <summary>
    /// Inserts an order note
    /// </summary>
    /// <param name="orderNote">The order note</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    Task InsertOrderNoteAsync(OrderNote orderNote);

    #endregion
}
