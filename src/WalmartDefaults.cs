using System;
using System.Globalization;

using Nop.Core;

namespace MelveVo.Plugin.Marketplace.Walmart;

/// <summary>
/// Represents Walmart plugin default values
/// </summary>
public class WalmartDefaults
{
    /// <summary>
    /// Gets the plugin system name
    /// </summary>
    public static string SystemName => "WalmartSolution";
    /// <summary>
    /// Gets the resource prefix
    /// </summary>
    public static string ResourcePrefix => $"plugins.{SystemName.ToLowerInvariant()}.";
    /// <summary>
    /// Gets the configuration route name
    /// </summary>
    public static string ConfigurationRouteName => $"Plugin.{SystemName}.Configure";
    /// <summary>
    /// Gets the path of the view showing the Walmart panel on the admin order-details page
    /// </summary>
    public static string OrderPanelViewPath => "~/Areas/Admin/Views/WalmartOrderPanel.cshtml";
    /// <summary>
    /// Gets the path of the view showing the Walmart panel on the admin product-details page
    /// </summary>
    public static string ProductPanelViewPath => "~/Areas/Admin/Views/WalmartProductPanel.cshtml";

    /// <summary>
    /// Gets the import orders task definition
    /// </summary>
    public static (string Name, string Type, int Seconds) ImportOrdersTask => ($"{SystemName} import orders", "MelveVo.Plugin.Marketplace.Walmart.Services.SynchronizationTasks.TaskManager, MelveVo.Plugin.Marketplace.Walmart", 600);
    /// <summary>
    /// Gets the send tracking task definition
    /// </summary>
    public static (string Name, string Type, int Seconds) SendTrackingTask => ($"{SystemName} send tracking", "MelveVo.Plugin.Marketplace.Walmart.Services.SynchronizationTasks.SendTrackingService, MelveVo.Plugin.Marketplace.Walmart", 600);
    /// <summary>
    /// Gets the upload listings task definition
    /// </summary>
    public static (string Name, string Type, int Seconds) UploadListingsTask => ($"{SystemName} upload listings", "MelveVo.Plugin.Marketplace.Walmart.Services.SynchronizationTasks.UploadListingsService, MelveVo.Plugin.Marketplace.Walmart", 1800);
    /// <summary>
    /// Gets the sync price and quantity task definition
    /// </summary>
    public static (string Name, string Type, int Seconds) SyncPriceQuantityTask => ($"{SystemName} sync price and quantity", "MelveVo.Plugin.Marketplace.Walmart.Services.SynchronizationTasks.SyncPriceQuantityService, MelveVo.Plugin.Marketplace.Walmart", 900);

    /// <summary>
    /// Gets the payment method system name
    /// </summary>
    public static string PaymentMethodSystemName => SystemName;
    /// <summary>
    /// Gets the shipping rate computation method system name
    /// </summary>
    public static string ShippingRateComputationMethodSystemName => SystemName;

    /// <summary>
    /// Gets the Walmart production host
    /// </summary>
    public static string ProductionHost => "walmart.com";
    /// <summary>
    /// Gets the Walmart sandbox host
    /// </summary>
    public static string SandboxHost => "sandbox.walmartapis.com";
    /// <summary>
    /// Gets the OAuth token request path
    /// </summary>
    public static string TokenPath => "/v3/token";
    /// <summary>
    /// Gets the access token details path
    /// </summary>
    public static string TokenDetailPath => "/v3/token/detail";
    /// <summary>
    /// Gets the feeds path
    /// </summary>
    public static string FeedsPath => "/v3/feeds";
    /// <summary>
    /// Gets the items path
    /// </summary>
    public static string ItemsPath => "/v3/items";
    /// <summary>
    /// Gets the item search path
    /// </summary>
    public static string ItemSearchPath => "/v3/items/search";
    /// <summary>
    /// Gets the item price path
    /// </summary>
    public static string PricePath => "/v3/price";
    /// <summary>
    /// Gets the inventory path
    /// </summary>
    public static string InventoryPath => "/v3/inventory";
    /// <summary>
    /// Gets the orders path
    /// </summary>
    public static string OrdersPath => "/v3/orders";
    /// <summary>
    /// Gets the released orders path
    /// </summary>
    public static string ReleasedOrdersPath => "/v3/orders/released";
    /// <summary>
    /// Gets the Walmart request user agent
    /// </summary>
    public static string UserAgent => string.Format(CultureInfo.InvariantCulture, "{0}/{1} (nopCommerce/{2})", SystemName, 1M, NopVersion.CURRENT_VERSION);
    /// <summary>
    /// Gets the access token request header
    /// </summary>
    public static string AccessTokenHeader => "WM_SEC.ACCESS_TOKEN";
    /// <summary>
    /// Gets the correlation ID request header
    /// </summary>
    public static string CorrelationIdHeader => "WM_QOS.CORRELATION_ID";
    /// <summary>
    /// Gets the service name request header
    /// </summary>
    public static string ServiceNameHeader => "WM_SVC.NAME";
    /// <summary>
    /// Gets the service name sent with every request
    /// </summary>
    public static string ServiceName => "Walmart Marketplace";
    /// <summary>
    /// Gets the consumer channel type request header
    /// </summary>
    public static string ConsumerChannelTypeHeader => "WM_CONSUMER.CHANNEL.TYPE";
    /// <summary>
    /// Gets the sandbox override request header
    /// </summary>
    public static string SandboxHeader => "WM_SANDBOX_ENABLED";
    /// <summary>
    /// Gets the sandbox override request header value
    /// </summary>
    public static string SandboxHeaderValue => "true";
    /// <summary>
    /// Gets the rate limit remaining response header
    /// </summary>
    public static string RateLimitRemainingHeader => "X-Current-Quota-Remaining";
    /// <summary>
    /// Gets the rate limit reset response header
    /// </summary>
    public static string RateLimitResetHeader => "X-Current-Quota-Reset-Time";
    /// <summary>
    /// Gets the HTTP request timeout in seconds
    /// </summary>
    public static int RequestTimeoutSeconds => 60;
    /// <summary>
    /// Gets the number of attempts per failed request
    /// </summary>
    public static int MaxAttemptsPerRequest => 3;
    /// <summary>
    /// Gets the maximum backoff delay between request retries
    /// </summary>
    public static TimeSpan MaxRetryDelay => TimeSpan.FromSeconds(20);
    /// <summary>
    /// Gets the margin before access token expiry when the token is renewed
    /// </summary>
    public static TimeSpan AccessTokenRenewalMargin => TimeSpan.FromSeconds(60);
    /// <summary>
    /// Gets the minimum validity accepted for an issued access token
    /// </summary>
    public static TimeSpan MinAccessTokenLifetime => TimeSpan.FromSeconds(60);
    /// <summary>
    /// Gets the maximum number of body characters written to the log
    /// </summary>
    public static int MaxLoggedBodyLength => 100_000;
    /// <summary>
    /// Gets the OAuth scope requested for all Walmart API operations
    /// </summary>
    public static string FullAccessScope => "full";

    /// <summary>
    /// Gets the ISO currency code of the marketplace
    /// </summary>
    public static string CurrencyCode => "USD";
    /// <summary>
    /// Builds the Walmart product page URL of an item
    /// </summary>
    /// <param name="itemId">Walmart item ID assigned to the product</param>
    /// <returns>Product page URL; null when the item ID is empty</returns>
    public static string GetProductUrl(string itemId) => string.IsNullOrWhiteSpace(itemId) ? null : $"https://www.walmart.com/ip/{Uri.EscapeDataString(itemId.Trim())}";
    /// <summary>
    /// Gets the Walmart Seller Center page
    /// </summary>
    public static string SellerCenterUrl => "https://seller.walmart.com/";
    /// <summary>
    /// Gets the MP_ITEM feed type
    /// </summary>
    public static string ItemFeedType => "MP_ITEM";
    /// <summary>
    /// Gets the MP_ITEM_INTL feed type
    /// </summary>
    public static string FullItemFeedType => "MP_ITEM_INTL";
    /// <summary>
    /// Gets the feed format version requested from Walmart
    /// </summary>
    public static string ItemFeedVersion => "5.0.20251028";
    /// <summary>
    /// Gets the selling channel reported in item rows
    /// </summary>
    public static string ItemFeedSellingChannel => "marketplace";
    /// <summary>
    /// Gets the locale reported in item rows
    /// </summary>
    public static string ItemFeedLocale => "en";
    /// <summary>
    /// Gets the feed processing mode
    /// </summary>
    public static string ItemFeedProcessMode => "REPLACE";
    /// <summary>
    /// Gets the feed subset mode
    /// </summary>
    public static string ItemFeedSubset => "EXTERNAL";
    /// <summary>
    /// Gets the new-item condition reported in item feeds
    /// </summary>
    public static string ConditionNew => "New";
    /// <summary>
    /// Gets the GTIN product ID type
    /// </summary>
    public static string ProductIdTypeGtin => "GTIN";
    /// <summary>
    /// Gets the Accept header requested for catalog responses
    /// </summary>
    public static string ItemSearchResponseFormat => "application/json";
    /// <summary>
    /// Gets the maximum number of item rows submitted in one feed
    /// </summary>
    public static int MaxItemsPerFeed => 50;
    /// <summary>
    /// Gets the maximum number of feeds submitted in one task run
    /// </summary>
    public static int MaxFeedsPerRun => 4;
    /// <summary>
    /// Gets the maximum number of feeds whose status is checked in one task run
    /// </summary>
    public static int MaxFeedPollsPerRun => 20;
    /// <summary>
    /// Gets the time after which a SUBMITTED feed without a saved response is retried
    /// </summary>
    public static TimeSpan FeedProcessingTimeout => TimeSpan.FromHours(48);
    /// <summary>
    /// Gets the feed status while Walmart accepts the request
    /// </summary>
    public static string FeedStatusReceived => "RECEIVED";
    /// <summary>
    /// Gets the feed status while Walmart processes the request
    /// </summary>
    public static string FeedStatusInProgress => "INPROGRESS";
    /// <summary>
    /// Gets the item ingestion status of an accepted item
    /// </summary>
    public static string IngestionStatusSuccess => "SUCCESS";
    /// <summary>
    /// Gets the item ingestion status while Walmart processes the item
    /// </summary>
    public static string IngestionStatusInProgress => "INPROGRESS";
    /// <summary>
    /// Gets the item publish status of a live listing
    /// </summary>
    public static string PublishedStatusPublished => "PUBLISHED";
    /// <summary>
    /// Gets the maximum SKU length accepted by Walmart
    /// </summary>
    public static int MaxSkuLength => 50;
    /// <summary>
    /// Gets the feed error message written by filtering for a product that failed item validation
    /// </summary>
    public static string SkippedProductMarkerPrefix => "The item was not sent";
    /// <summary>
    /// Gets the number of products enqueued by one task run
    /// </summary>
    public static int AutoEnqueuePerRun => 1_000;
    /// <summary>
    /// Gets the number of queue rows whose item status is refreshed in one task run
    /// </summary>
    public static int StatusRefreshPerRun => 200;
    /// <summary>
    /// Gets the period after which a listing status is refreshed
    /// </summary>
    public static TimeSpan StatusRefreshInterval => TimeSpan.FromHours(24);
    /// <summary>
    /// Gets the time Walmart needs to create a submitted item
    /// </summary>
    public static TimeSpan ItemCreationTime => TimeSpan.FromHours(48);
    /// <summary>
    /// Gets the number of items requested per catalog page
    /// </summary>
    public static int ItemsPageSize => 200;
    /// <summary>
    /// Gets the maximum number of catalog pages followed in one task run
    /// </summary>
    public static int MaxItemPagesPerLink => 50;
    /// <summary>
    /// Gets the cursor identifying the first catalog page
    /// </summary>
    public static string FirstItemsCursor => "*";
    /// <summary>
    /// Gets the number of items requested per price and quantity inquiry
    /// </summary>
    public static int PriceQuantityPageSize => 500;
    /// <summary>
    /// Gets the maximum number of price and quantity rows written to one admin response
    /// </summary>
    public static int MaxRowsPerAdminRequest => 50;
    /// <summary>
    /// Gets the system keyword of the pound weight measure
    /// </summary>
    public static string PoundSystemKeyword => "pound";
    /// <summary>
    /// Gets the default shipping weight in pounds
    /// </summary>
    public static decimal DefaultShippingWeight => 1M;
    /// <summary>
    /// Gets the minimum shipping weight in pounds accepted by Walmart
    /// </summary>
    public static decimal MinShippingWeight => 0.001M;
    /// <summary>
    /// Gets the base price type reported in item rows
    /// </summary>
    public static string BasePriceType => "BASE";
    /// <summary>
    /// Gets the each unit reported in item rows
    /// </summary>
    public static string UnitEach => "EA";
    /// <summary>
    /// Gets the number of rows requested per released-order page
    /// </summary>
    public static int OrdersPageSize => 200;
    /// <summary>
    /// Gets the maximum number of released-order pages read in one task run
    /// </summary>
    public static int MaxOrderPagesPerRun => 25;
    /// <summary>
    /// Gets the backward overlap re-read on every import run
    /// </summary>
    public static TimeSpan OrdersOverlap => TimeSpan.FromDays(2);
    /// <summary>
    /// Gets the maximum age of a released order imported automatically
    /// </summary>
    public static TimeSpan MaxOrdersAge => TimeSpan.FromDays(180);
    /// <summary>
    /// Gets the ship node denoting seller-fulfilled shipping
    /// </summary>
    public static string SellerFulfilledShipNode => "SellerFulfilled";
    /// <summary>
    /// Gets the created and not yet paid line status
    /// </summary>
    public static string LineStatusCreated => "Created";
    /// <summary>
    /// Gets the acknowledged and not yet shipped line status
    /// </summary>
    public static string LineStatusAcknowledged => "Acknowledged";
    /// <summary>
    /// Gets the shipped line status
    /// </summary>
    public static string LineStatusShipped => "Shipped";
    /// <summary>
    /// Gets the delivered line status
    /// </summary>
    public static string LineStatusDelivered => "Delivered";
    /// <summary>
    /// Gets the cancelled line status
    /// </summary>
    public static string LineStatusCancelled => "Cancelled";
    /// <summary>
    /// Gets the Walmart order status of a created and not yet paid order
    /// </summary>
    public static string WalmartStatusCreated => "Created";
    /// <summary>
    /// Gets the Walmart order status of a paid order
    /// </summary>
    public static string WalmartStatusAcknowledged => "Acknowledged";
    /// <summary>
    /// Gets the Walmart order status of a partially shipped order
    /// </summary>
    public static string WalmartStatusPartiallyShipped => "Partially_Shipped";
    /// <summary>
    /// Gets the Walmart order status of a fully shipped order
    /// </summary>
    public static string WalmartStatusShipped => "Shipped";
    /// <summary>
    /// Gets the Walmart order status of a delivered order
    /// </summary>
    public static string WalmartStatusDelivered => "Delivered";
    /// <summary>
    /// Gets the Walmart order status of a cancelled order
    /// </summary>
    public static string WalmartStatusCancelled => "Cancelled";
    /// <summary>
    /// Gets the Walmart order status of a partially cancelled order
    /// </summary>
    public static string WalmartStatusPartiallyCancelled => "Partially_Cancelled";
    /// <summary>
    /// Gets the product charge type
    /// </summary>
    public static string ChargeTypeProduct => "PRODUCT";
    /// <summary>
    /// Gets the shipping charge type
    /// </summary>
    public static string ChargeTypeShipping => "SHIPPING";
    /// <summary>
    /// Gets the item price charge name replaced by the displayed product name after import
    /// </summary>
    public static string ChargeNameItemPrice => "ItemPrice";
    /// <summary>
    /// Gets the subscription discount charge name
    /// </summary>
    public static string ChargeNameSubscriptionDiscount => "subscriptionDiscount";
    /// <summary>
    /// Gets the customer email address used when an order has no email
    /// </summary>
    public static string DefaultVirtualCustomerEmail => "walmart-virtual-customer@store.example";
    /// <summary>
    /// Gets the customer role system name of the virtual customer
    /// </summary>
    public static string CustomerRoleSystemName => "WalmartSystemName";
    /// <summary>
    /// Gets the customer role name of the virtual customer
    /// </summary>
    public static string CustomerRoleName => "Walmart";
    /// <summary>
    /// Gets the SKU of the virtual product supplied by the plugin
    /// </summary>
    public static string VirtualProductSku => "WALMART_PRODUCT_SKU";
    /// <summary>
    /// Gets the name of the virtual product supplied by the plugin
    /// </summary>
    public static string VirtualProductName => "Walmart Virtual Product";
    /// <summary>
    /// Gets the SKU prefix of a product not found in the nopCommerce catalog
    /// </summary>
    public static string UnknownProductSkuPrefix => "WALMART";
    /// <summary>
    /// Gets the prefix of shipping method names created by the plugin
    /// </summary>
    public static string ShippingMethodPrefix => "Walmart shipping - ";
    /// <summary>
    /// Gets the text replacing personal data of anonymized orders
    /// </summary>
    public static string PiiRemovedText => "[removed]";
    /// <summary>
    /// Gets the number of imported orders anonymized per cleanup run
    /// </summary>
    public static int PiiCleanupBatchSize => 500;
    /// <summary>
    /// Gets the carrier used when the delivery address names none
    /// </summary>
    public static string DefaultCarrier => "Other";
    /// <summary>
    /// Gets the shipping method code used when none can be derived
    /// </summary>
    public static string DefaultMethodCode => "Walmart";
    /// <summary>
    /// Gets the cancellation reason matching a line the Marketplace customer cancelled
    /// </summary>
    public static string CustomerCancellationReason => "CUSTOMER_REQUESTED_SELLER_TO_CANCEL";
    /// <summary>
    /// Gets the cancellation reason used when the order was not cancelled by the Marketplace customer
    /// </summary>
    public static string DefaultCancellationReason => "SELLER_CANCELED_ITEM";
    /// <summary>
    /// Gets the maximum Walmart order ID length
    /// </summary>
    public static int MaxSellerOrderIdLength => 30;
    /// <summary>
    /// Gets the number of orders given a shipping-tracking status in one task run
    /// </summary>
    public static int TrackingBatchSize => 100;
    /// <summary>
    /// Gets the period a manual task button waits for its run to finish on screen
    /// </summary>
    public static TimeSpan ManualRunWait => TimeSpan.FromSeconds(60);
    /// <summary>
    /// Gets the prefix of attributes stored for an order
    /// </summary>
    public static string GenericAttributePrefix => $"{WalmartDefaults.SystemName}.";
    /// <summary>
    /// Gets the attribute marking that the tracking of an order was sent
    /// </summary>
    public static string ShipmentTrackingSentAttribute => $"{GenericAttributePrefix}TrackingSent";

    /// <summary>
    /// Gets the names of the OAuth scopes granted to the credential's application token
    /// </summary>
    public static string[] RequiredScopes { get; } =
    [
        "marketplace.items",
        "marketplace.feeds",
        "marketplace.prices",
        "marketplace.inventory",
        "marketplace.orders"
    ];

    /// <summary>
    /// Gets the lifecycle statuses of a Walmart item public page that no longer opens
    /// </summary>
    public static string[] RetiredLifecycleStatuses { get; } =
    [
        "WITHDRAWN",
        "ARCHIVED"
    ];

    /// <summary>
    /// Gets the order line statuses of a line still open with the seller
    /// </summary>
    public static string[] OpenLineStatuses { get; } =
    [
        "Created",
        "Acknowledged"
    ];

    /// <summary>
    /// Gets the order line statuses of a line at least partially shipped
    /// </summary>
    public static string[] ShippedLineStatuses { get; } =
    [
        "Shipped",
        "Delivered",
        "Returned"
    ];

    /// <summary>
    /// Gets the carriers selectable for an order tracking reference
    /// </summary>
    public static string[] Carriers { get; } =
    [
        "AIRBORNE",
        "AMAZON_SHIPPING_US",
        "ANC",
        "APC",
        "ARAMEX",
        "BEST_WAY",
        "CA_POST_EXPEDITED_CARGO_DELIVERY",
        "CA_POST_EXPEDITED_DELIVERY",
        "CENTRO",
        "CEVA",
        "CHINA_POST",
        "CITYLINK_EXP",
        "CITYLINK_SERVICES",
        "CJ_LOGISTICS",
        "COMMONWEALTH_POST",
        "CORREIOS_BRAZIL",
        "COURIER_POST",
        "CR_ENGLAND",
        "DAMCO",
        "DAYROSS",
        "DELHIVERY",
        "DHL",
        "DPD",
        "DPEX",
        "DSV",
        "EFEX",
        "ESHIPPING_SYSTEM",
        "FAR_EAST",
        "FASTTRACK",
        "FASTWAY_COURIERS",
        "FASTWAY_COURIERS_COM",
        "FDX_SMARTPOST",
        "FEDEX",
        "FIRSTMILE",
        "FLEET_OPTICS",
        "GLOBAL_TNT",
        "GUANGZHOU_GUANGHUI",
        "HERMES_DE",
        "HERMES_UK",
        "IBC_NETWORK",
        "INTELCOM",
        "IXPRESS",
        "J_NET",
        "JD_LOGISTICS",
        "LA_POSTE",
        "LANDMARK",
        "LOGISTICS_WAY",
        "NEWGISTICS",
        "NNR",
        "OLD_DOMINION_FREIGHT_LINE",
        "OSM",
        "PARCELFORCE",
        "PHLPOST",
        "PJ_AT_LAST",
        "PONY_EXPRESS",
        "POSTA_ROMANA",
        "POST_HASTE",
        "PPL",
        "PRIMALOGISTICS",
        "PUROLATOR",
        "PWT",
        "RL_CARRIERS",
        "SCHENKER",
        "SCOTT",
        "SENDLE",
        "SF_EXPRESS",
        "SKYNET",
        "SPEEDEE_EXPRESS",
        "SPRING_GDS",
        "SWORDFISH",
        "TIQD_GLOBAL",
        "UDS",
        "UPS",
        "USPS",
        "VIPEX_EXPRESS",
        "WESTJET",
        "XDP",
        "YD_GREEN"
    ];

    /// <summary>
    /// Gets the specific shipping method codes
    /// </summary>
    public static string[] MethodCodes { get; } =
    [
        "Std",
        "FR",
        "SDH",
        "NDS",
        "TG",
        "LTL"
    ];

    /// <summary>
    /// Gets the reasons the seller may cancel a line
    /// </summary>
    public static string[] SellerCancellationReasons { get; } =
    [
        "INVALID_BILLING_ADDRESS",
        "INVALID_DELIVERY_ADDRESS",
        "ITEM_TEMPORARILY_UNAVAILABLE",
        "UNSUPPORTED_DELIVERY_MODE"
    ];
    /// <summary>
    /// Gets the delays before the next attempt of a failed listing upload or tracking send
    /// </summary>
    public static TimeSpan[] RetryDelays { get; } =
    [
        TimeSpan.FromMinutes(5),
        TimeSpan.FromMinutes(15),
        TimeSpan.FromMinutes(30),
        TimeSpan.FromHours(1),
        TimeSpan.FromHours(2),
        TimeSpan.FromHours(4),
        TimeSpan.FromHours(8),
        TimeSpan.FromHours(12),
        TimeSpan.FromHours(24)
    ];

    /// <summary>
    /// Gets the characters dividing the carrier mapping into lines
    /// </summary>
    public static char[] LineSeparators { get; } = ['\r', '\n'];

    /// <summary>
    /// Represents the locale resource names read by the plugin
    /// </summary>
    public static class Locales
    {
        /// <summary>
        /// Gets the resource name of the message given when the attribute combination of a listing no longer exists
        /// </summary>
        public static string ListingProductCombinationNotFound => $"{ResourcePrefix}listing.productcombinationnotfound";
        /// <summary>
        /// Gets the resource name of the message given when a listed product has no GTIN
        /// </summary>
        public static string ListingMissingGtin => $"{ResourcePrefix}listing.missinggtin";
        /// <summary>
        /// Gets the resource name of the text opening the message of a failed catalog search
        /// </summary>
        public static string ListingFindCatalogFailed => $"{ResourcePrefix}listing.findcatalogfailed";
        /// <summary>
        /// Gets the resource name of the text before the GTIN not found in the Walmart catalog
        /// </summary>
        public static string ListingGtinNotOnMarketplace => $"{ResourcePrefix}listing.gtinnotonmarketplace";
        /// <summary>
        /// Gets the resource name of the text after the GTIN not found in the Walmart catalog
        /// </summary>
        public static string ListingGtinMustExistOnMarketplace => $"{ResourcePrefix}listing.gtinmustexistonmarketplace";
        /// <summary>
        /// Gets the resource name of the text before the GTIN of a catalog item set up through another feed
        /// </summary>
        public static string ListingExistingItemApiOwned => $"{ResourcePrefix}listing.existingitemapiowned";
        /// <summary>
        /// Gets the resource name of the text before the feed type of a catalog item set up through another feed
        /// </summary>
        public static string ListingExistingItemFeedType => $"{ResourcePrefix}listing.existingitemfeedtype";
        /// <summary>
        /// Gets the resource name of the text closing the message of a catalog item set up through another feed
        /// </summary>
        public static string ListingFullReplaceNotAllowed => $"{ResourcePrefix}listing.fullreplacenotallowed";
        /// <summary>
        /// Gets the resource name of the text before the reason a listing price could not be calculated
        /// </summary>
        public static string ListingPriceError => $"{ResourcePrefix}listing.priceerror";
        /// <summary>
        /// Gets the resource name of the text after the reason a listing price could not be calculated
        /// </summary>
        public static string ListingFailedEndParenthesis => $"{ResourcePrefix}listing.failedendparenthesis";
    }

    #region Hide blocks

    #region Constants

    /// <summary>
    /// Gets the hide general block flag
    /// </summary>
    public static string HideGeneralBlock => $"{WalmartDefaults.ResourcePrefix}hidegeneralblock";
    /// <summary>
    /// Gets the hide tasks block flag
    /// </summary>
    public static string HideTasksBlock => $"{WalmartDefaults.ResourcePrefix}hidetasksblock";
    /// <summary>
    /// Gets the hide license block flag
    /// </summary>
    public static string HideLicenseBlock => $"{WalmartDefaults.ResourcePrefix}hidelicenseblock";
    /// <summary>
    /// Gets the hide listing search block flag
    /// </summary>
    public static string HideListingSearchBlock => $"{WalmartDefaults.ResourcePrefix}hidelistingsearchblock";
    /// <summary>
    /// Gets the hide order search block flag
    /// </summary>
    public static string HideOrderSearchBlock => $"{WalmartDefaults.ResourcePrefix}hideordersearchblock";
    /// <summary>
    /// Gets the hide log search block flag
    /// </summary>
    public static string HideLogSearchBlock => $"{WalmartDefaults.ResourcePrefix}hidelogsearchblock";
    /// <summary>
    /// Gets the hide product block flag
    /// </summary>
    public static string HideProductBlock => $"{WalmartDefaults.ResourcePrefix}hideproductblock";
    /// <summary>
    /// Gets the hide order block flag
    /// </summary>
    public static string HideOrderBlock => $"{WalmartDefaults.ResourcePrefix}hideorderblock";
    #endregion

    #endregion
}
