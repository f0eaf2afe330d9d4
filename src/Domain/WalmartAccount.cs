using Nop.Core;

namespace MelveVo.Plugin.Marketplace.Walmart.Domain;

/// <summary>
/// Represents a Walmart Marketplace seller account
/// </summary>
public class WalmartAccount : BaseEntity
{
    #region Properties

    /// <summary>
    /// Gets or sets the account name
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the account is active
    /// </summary>
    public bool Active { get; set; }

    /// <summary>
    /// Gets or sets the identifier of the store the account sells for
    /// </summary>
    public int StoreId { get; set; }

    /// <summary>
    /// Gets or sets the display order
    /// </summary>
    public int DisplayOrder { get; set; }

    /// <summary>
    /// Gets or sets the API client identifier
    /// </summary>
    public string ClientId { get; set; }

    /// <summary>
    /// Gets or sets the API client secret
    /// </summary>
    public string ClientSecret { get; set; }

    /// <summary>
    /// Gets or sets the consumer channel type sent with each API call
    /// </summary>
    public string ConsumerChannelType { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the account uses the Walmart sandbox
    /// </summary>
    public bool UseSandbox { get; set; }

    /// <summary>
    /// Gets or sets the API scopes granted to the account, as read at the last connection test
    /// </summary>
    public string Scopes { get; set; }

    /// <summary>
    /// Gets or sets the listing mode identifier
    /// </summary>
    public int ListingModeId { get; set; }

    /// <summary>
    /// Gets or sets the identifier of the product value used as the Walmart seller SKU
    /// </summary>
    public int ProductKeyId { get; set; }

    /// <summary>
    /// Gets or sets the prefix of the seller SKUs
    /// </summary>
    public string SkuPrefix { get; set; }

    /// <summary>
    /// Gets or sets the shipping weight (pounds) used when a product has none
    /// </summary>
    public decimal DefaultShippingWeight { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether prices are sent to Walmart
    /// </summary>
    public bool UploadPrices { get; set; }

    /// <summary>
    /// Gets or sets the markup (percent) added to the store price
    /// </summary>
    public decimal PriceMarkupPercent { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether quantities are sent to Walmart
    /// </summary>
    public bool UploadQuantities { get; set; }

    /// <summary>
    /// Gets or sets the quantity held back from the stock sent to Walmart
    /// </summary>
    public int QuantityReserve { get; set; }

    /// <summary>
    /// Gets or sets the maximum quantity sent to Walmart (0 = no maximum)
    /// </summary>
    public int MaxQuantity { get; set; }

    /// <summary>
    /// Gets or sets the quantity sent for products whose stock is not managed
    /// </summary>
    public int DefaultQuantity { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether Walmart orders are imported
    /// </summary>
    public bool ImportOrders { get; set; }

    /// <summary>
    /// Gets or sets the date (UTC) of the oldest order to import
    /// </summary>
    public DateTime? ImportOrdersFromUtc { get; set; }

    /// <summary>
    /// Gets or sets the date (UTC) of the last complete order synchronization
    /// </summary>
    public DateTime? LastOrdersSyncUtc { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether every order is placed for one virtual customer
    /// </summary>
    public bool UseOneCustomerForAllOrders { get; set; }

    /// <summary>
    /// Gets or sets the email of the virtual customer
    /// </summary>
    public string VirtualCustomerEmail { get; set; }

    /// <summary>
    /// Gets or sets the identifier of the behaviour for order lines of unknown products
    /// </summary>
    public int UnknownProductBehaviourId { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether buyer cancellation requests are accepted on Walmart
    /// </summary>
    public bool AcceptCancellationRequests { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether cancelling a store order cancels it on Walmart
    /// </summary>
    public bool CancelOnWalmart { get; set; }

    /// <summary>
    /// Gets or sets the reason code of cancellations sent to Walmart
    /// </summary>
    public string CancellationReasonCode { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether shipment tracking is sent to Walmart
    /// </summary>
    public bool UploadTracking { get; set; }

    /// <summary>
    /// Gets or sets the carrier used when the carrier mapping has no match
    /// </summary>
    public string DefaultCarrier { get; set; }

    /// <summary>
    /// Gets or sets the carrier mapping: one "shipping method=carrier" line each
    /// </summary>
    public string CarrierMapping { get; set; }

    /// <summary>
    /// Gets or sets the date and time (UTC) of creation
    /// </summary>
    public DateTime CreatedOnUtc { get; set; }

    /// <summary>
    /// Gets or sets the listing mode
    /// </summary>
    public ListingMode ListingMode
    {
        get => (ListingMode)ListingModeId;
        set => ListingModeId = (int)value;
    }

    /// <summary>
    /// Gets or sets the product value used as the Walmart seller SKU
    /// </summary>
    public ProductKey ProductKey
    {
        get => (ProductKey)ProductKeyId;
        set => ProductKeyId = (int)value;
    }

    /// <summary>
    /// Gets or sets the behaviour for order lines of unknown products
    /// </summary>
    public UnknownProductBehaviour UnknownProductBehaviour
    {
        get => (UnknownProductBehaviour)UnknownProductBehaviourId;
        set => UnknownProductBehaviourId = (int)value;
    }

    #endregion
}
