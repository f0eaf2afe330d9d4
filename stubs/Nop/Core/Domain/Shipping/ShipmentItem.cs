// Stand-in for nopCommerce: Nop.Core.Domain.Shipping.ShipmentItem.

namespace Nop.Core.Domain.Shipping;

/// <summary>
/// Represents a shipment item
/// </summary>
public partial class ShipmentItem : BaseEntity
{
    /// <summary>
    /// Gets or sets the shipment identifier
    /// </summary>
    public int ShipmentId { get; set; }

    /// <summary>
    /// Gets or sets the order item identifier
    /// </summary>
    public int OrderItemId { get; set; }

    /// <summary>
    /// Gets or sets the quantity
    /// </summary>
    public int Quantity { get; set; }
}
