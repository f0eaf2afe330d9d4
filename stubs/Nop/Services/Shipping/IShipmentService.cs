// Stand-in for nopCommerce: Nop.Services.Shipping.IShipmentService.

using Nop.Core.Domain.Shipping;
using Nop.Services.Shipping.Tracking;

namespace Nop.Services.Shipping;

/// <summary>
/// Shipment service interface
/// </summary>
public partial interface IShipmentService
{
    /// <summary>
    /// Gets a list of order shipments
    /// </summary>
    /// <param name="orderId">Order identifier</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the shipments</returns>
    Task<IList<Shipment>> GetShipmentsByOrderIdAsync(int orderId);

    /// <summary>
    /// Gets a shipment items of shipment
    /// </summary>
    /// <param name="shipmentId">Shipment identifier</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the shipment items</returns>
    Task<IList<ShipmentItem>> GetShipmentItemsByShipmentIdAsync(int shipmentId);

    /// <summary>
    /// Get the tracker of the shipment
    /// </summary>
    /// <param name="shipment">Shipment</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the shipment tracker</returns>
    Task<IShipmentTracker> GetShipmentTrackerAsync(Shipment shipment);
}
