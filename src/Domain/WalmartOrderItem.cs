using Nop.Core;

namespace MelveVo.Plugin.Marketplace.Walmart.Domain;

/// <summary>
/// Represents a line of a Walmart order
/// </summary>
public class WalmartOrderItem : BaseEntity
{
    #region Properties

    /// <summary>
    /// Gets or sets the Walmart order record identifier
    /// </summary>
    public int WalmartOrderId { get; set; }

    /// <summary>
    /// Gets or sets the store order item identifier (0 when the line was not imported)
    /// </summary>
    public int OrderItemId { get; set; }

    /// <summary>
    /// Gets or sets the Walmart line number
    /// </summary>
    public string LineNumber { get; set; }

    /// <summary>
    /// Gets or sets the Walmart seller SKU
    /// </summary>
    public string Sku { get; set; }

    /// <summary>
    /// Gets or sets the ordered quantity
    /// </summary>
    public int Quantity { get; set; }

    /// <summary>
    /// Gets or sets the quantity Walmart reports shipped
    /// </summary>
    public int QuantityShipped { get; set; }

    /// <summary>
    /// Gets or sets the quantity Walmart reports cancelled
    /// </summary>
    public int QuantityCancelled { get; set; }

    /// <summary>
    /// Gets or sets the quantity whose tracking was sent to Walmart
    /// </summary>
    public int QuantitySent { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the buyer asked to cancel the line
    /// </summary>
    public bool IntentToCancel { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether a cancellation of the line was sent to Walmart
    /// </summary>
    public bool CancellationSent { get; set; }

    /// <summary>
    /// Gets or sets the Walmart line status
    /// </summary>
    public string LineStatus { get; set; }

    #endregion
}
