// Stand-in for nopCommerce: Nop.Services.Shipping.Tracking.IShipmentTracker.

using Nop.Core.Domain.Shipping;

namespace Nop.Services.Shipping.Tracking;

/// <summary>
/// Shipment tracker
/// </summary>
public partial interface IShipmentTracker
{
    /// <summary>
    /// Gets an URL for a page to show tracking info (third party tracking page)
    /// </summary>
    /// <param name="trackingNumber">The tracking number to track</param>
    /// <param name="shipment">Shipment; pass null if the tracking number is enough</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the URL of a tracking page</returns>
    Task<string> GetUrlAsync(string trackingNumber, Shipment shipment = null);
}
