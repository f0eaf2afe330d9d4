// Stand-in for nopCommerce: Nop.Services.Shipping.ShipmentService.

using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Shipping;
using Nop.Data;
using Nop.Services.Shipping.Tracking;

namespace Nop.Services.Shipping;

/// <summary>
/// Shipment service: shipments, their items and trackers
/// </summary>
public partial class ShipmentService : IShipmentService
{
    #region Fields

    protected readonly IRepository<Order> _orderRepository;
    protected readonly IRepository<Shipment> _shipmentRepository;
    protected readonly IRepository<ShipmentItem> _shipmentItemRepository;
    protected readonly IServiceProvider _serviceProvider;

    #endregion

    #region Ctor

    public ShipmentService(IRepository<Order> orderRepository,
        IRepository<Shipment> shipmentRepository,
        IRepository<ShipmentItem> shipmentItemRepository,
        IServiceProvider serviceProvider)
    {
        _orderRepository = orderRepository;
        _shipmentRepository = shipmentRepository;
        _shipmentItemRepository = shipmentItemRepository;
        _serviceProvider = serviceProvider;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gets a list of order shipments
    /// </summary>
    /// <param name="orderId">Order identifier</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the shipments</returns>
    public virtual async Task<IList<Shipment>> GetShipmentsByOrderIdAsync(int orderId)
    {
        return await _shipmentRepository.GetAllAsync(query => query
            .Where(shipment => shipment.OrderId == orderId)
            .OrderBy(shipment => shipment.CreatedOnUtc));
    }

    /// <summary>
    /// Gets a shipment items of shipment
    /// </summary>
    /// <param name="shipmentId">Shipment identifier</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the shipment items</returns>
    public virtual async Task<IList<ShipmentItem>> GetShipmentItemsByShipmentIdAsync(int shipmentId)
    {
        if (shipmentId == 0)
            return new List<ShipmentItem>();

        return await _shipmentItemRepository.GetAllAsync(query => query
            .Where(shipmentItem => shipmentItem.ShipmentId == shipmentId));
    }

    /// <summary>
    /// Get the tracker of the shipment: the tracker of the shipping rate computation method that the order names
    /// (registered in the container under that system name)
    /// </summary>
    /// <param name="shipment">Shipment</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the shipment tracker</returns>
    public virtual async Task<IShipmentTracker> GetShipmentTrackerAsync(Shipment shipment)
    {
        ArgumentNullException.ThrowIfNull(shipment);

        var order = await _orderRepository.GetByIdAsync(shipment.OrderId);
        if (string.IsNullOrEmpty(order?.ShippingRateComputationMethodSystemName))
            return null;

        return _serviceProvider.GetKeyedService<IShipmentTracker>(order.ShippingRateComputationMethodSystemName);
    }

    #endregion
}
