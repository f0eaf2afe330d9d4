using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Shipping;
using Nop.Services.Events;

namespace MelveVo.Plugin.Marketplace.Walmart.Services;

/// <summary>
/// Represents the plugin event consumer
/// </summary>
public class EventConsumer :
    IConsumer<ShipmentSentEvent>,
    IConsumer<OrderCancelledEvent>
{
    #region Fields

    protected readonly WalmartManager _walmartManager;

    #endregion

    #region Ctor

    public EventConsumer(WalmartManager walmartManager)
    {
        _walmartManager = walmartManager;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Handle shipment sent event: queues the tracking of the shipment for Walmart
    /// </summary>
    /// <param name="eventMessage">Event message</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public async Task HandleEventAsync(ShipmentSentEvent eventMessage)
    {
        await _walmartManager.QueueShipmentAsync(eventMessage.Shipment);
    }

    /// <summary>
    /// Handle order cancelled event: cancels the open lines of the Walmart order
    /// </summary>
    /// <param name="eventMessage">Event message</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public async Task HandleEventAsync(OrderCancelledEvent eventMessage)
    {
        await _walmartManager.CancelOrderOnWalmartAsync(eventMessage.Order);
    }

    #endregion
}
