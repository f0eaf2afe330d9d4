// Stand-in for nopCommerce: Nop.Services.Orders.OrderProcessingService.

using Nop.Core;
using Nop.Core.Domain.Orders;
using Nop.Services.Catalog;
using Nop.Core.Events;

namespace Nop.Services.Orders;

/// <summary>
/// Order processing service
/// </summary>
public partial class OrderProcessingService : IOrderProcessingService
{
    #region Fields

    protected readonly IEventPublisher _eventPublisher;
    protected readonly IOrderService _orderService;
    protected readonly IProductService _productService;

    #endregion

    #region Ctor

    public OrderProcessingService(IEventPublisher eventPublisher,
        IOrderService orderService,
        IProductService productService)
    {
        _eventPublisher = eventPublisher;
        _orderService = orderService;
        _productService = productService;
    }

    #endregion

    #region Utilities

    /// <summary>
    /// Add order note
    /// </summary>
    /// <param name="order">Order</param>
    /// <param name="note">Note text</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    protected virtual async Task AddOrderNoteAsync(Order order, string note)
    {
        await _orderService.InsertOrderNoteAsync(new OrderNote
        {
            OrderId = order.Id,
            Note = note,
            DisplayToCustomer = false,
            CreatedOnUtc = DateTime.UtcNow
        });
    }

    /// <summary>
    /// Sets an order status
    /// </summary>
    /// <param name="order">Order</param>
    /// <param name="os">New order status</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    protected virtual async Task SetOrderStatusAsync(Order order, OrderStatus os)
    {
        var prevOrderStatus = order.OrderStatus;
        if (prevOrderStatus == os)
            return;

        //set and save new order status
        order.OrderStatus = os;
        await _orderService.UpdateOrderAsync(order);

        //order notes, notifications
        await AddOrderNoteAsync(order, $"Order status has been changed to {os}");
    }

    #endregion

    #region Methods

    /// <summary>
    /// Cancels order: sets the status, returns the items to stock and publishes the order cancelled event
    /// </summary>
    /// <param name="order">Order</param>
    /// <param name="notifyCustomer">True to notify customer (the stand-in sends no messages)</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task CancelOrderAsync(Order order, bool notifyCustomer)
    {
        ArgumentNullException.ThrowIfNull(order);

        if (order.OrderStatus == OrderStatus.Cancelled)
            throw new NopException("Cannot do cancel for order.");

        //cancel order
        await SetOrderStatusAsync(order, OrderStatus.Cancelled);

        //add a note
        await AddOrderNoteAsync(order, "Order has been cancelled");

        //adjust inventory
        foreach (var orderItem in await _orderService.GetOrderItemsAsync(order.Id))
        {
            var product = await _productService.GetProductByIdAsync(orderItem.ProductId);
            if (product == null)
                continue;

            await _productService.AdjustInventoryAsync(product, orderItem.Quantity, orderItem.AttributesXml ?? string.Empty,
                $"The stock quantity has been increased by cancelling the order #{order.Id}");
        }

        await _eventPublisher.PublishAsync(new OrderCancelledEvent(order));
    }

    #endregion
}
