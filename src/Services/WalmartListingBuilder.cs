/*
 * Turns nopCommerce products and attribute combinations into Walmart item feed entries: seller
 * SKU, normalized GTIN, price, shipping weight in pounds, and stock quantity. The identifier and
 * GTIN helpers are pure static functions. Price, weight and quantity come from the injected store
 * services plus settings on the WalmartAccount passed into each call. GetPriceAsync takes the
 * currency returned by GetPriceCurrencyAsync as a parameter, so it can be looked up once and
 * reused. BuildFeedItem packs one listing's values, and BuildFeed wraps the items under a fixed
 * header.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using MelveVo.Plugin.Marketplace.Walmart;
using MelveVo.Plugin.Marketplace.Walmart.Api;
using MelveVo.Plugin.Marketplace.Walmart.Domain;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Directory;
using Nop.Services.Catalog;
using Nop.Services.Directory;

namespace MelveVo.Plugin.Marketplace.Walmart.Services
{
    /// <summary>
    /// Builds Walmart feed item objects from nopCommerce products
    /// </summary>
    public class WalmartListingBuilder
    {
        #region Fields

        /// <summary>
        /// These injected services are the only fields; the builder holds no per-call state.
        /// </summary>
        protected readonly ICurrencyService _currencyService;
        protected readonly IMeasureService _measureService;
        protected readonly IProductAttributeParser _productAttributeParser;
        protected readonly IProductService _productService;

        #endregion

        #region Ctor

        public WalmartListingBuilder(
            ICurrencyService currencyService,
            IMeasureService measureService,
            IProductAttributeParser productAttributeParser,
            IProductService productService)
        {
            _currencyService = currencyService;
            _measureService = measureService;
            _productAttributeParser = productAttributeParser;
            _productService = productService;
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Gets the identifying value configured by the account for a product
        /// </summary>
        protected static string GetProductKeyValue(ProductKey productKey, Product product)
        {
            // Any key other than Id, Gtin or ManufacturerPartNumber, including Sku, reads the
            // product SKU.
            var value = productKey switch
            {
                ProductKey.Id => product.Id.ToString(CultureInfo.InvariantCulture),
                ProductKey.Gtin => product.Gtin,
                ProductKey.ManufacturerPartNumber => product.ManufacturerPartNumber,
                _ => product.Sku,
            };

            // Null becomes an empty string, so callers only need IsNullOrEmpty checks.
            return value?.Trim() ?? string.Empty;
        }

        /// <summary>
        /// Gets the identifying value configured by the account for a combination
        /// </summary>
        protected static string GetCombinationKeyValue(ProductKey productKey, ProductAttributeCombination combination)
        {
            // ProductKey.Id has no combination counterpart and yields an empty value, so
            // GetSellerSku then falls back to the product value plus the combination id.
            var value = productKey switch
            {
                ProductKey.Gtin => combination.Gtin,
                ProductKey.ManufacturerPartNumber => combination.ManufacturerPartNumber,
                ProductKey.Sku => combination.Sku,
                _ => null,
            };

            return value?.Trim() ?? string.Empty;
        }

        /// <summary>
        /// Normalizes a GTIN to 14 digits, returns null when the value is not a valid GTIN
        /// </summary>
        public static string NormalizeGtin(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            // Spaces and hyphens are removed, so "0 12345-67890 5" becomes the 12-digit
            // "012345678905".
            var digits = new string(value.Where(character => !char.IsWhiteSpace(character) && character != '-').ToArray());

            // The length is zero when the input held only hyphens and whitespace.
            if (digits.Length == 0 || !digits.All(char.IsDigit))
                return null;

            // Only the length and the digits are checked. For example, 10 digits gives null, while
            // the 12-digit value above is padded to "00012345678905".
            var isValidLength = digits.Length == 8 || digits.Length == 12 || digits.Length == 13 || digits.Length == 14;
            if (!isValidLength)
                return null;

            return digits.PadLeft(14, '0');
        }

        /// <summary>
        /// Builds a minimal Walmart item feed entry
        /// </summary>
        public static MpItem BuildFeedItem(WalmartListing listing, decimal price, decimal shippingWeight)
        {
            // Price, weight and listing.Gtin are copied as given, and the identifier type is
            // always GTIN.
            return new MpItem
            {
                Item = new MpItemMatch
                {
                    Sku = listing.Sku,
                    ProductIdentifiers = new ProductIdentifiers
                    {
                        ProductIdType = WalmartDefaults.ProductIdTypeGtin,
                        ProductId = listing.Gtin,
                    },
                    Price = price,
                    ShippingWeight = shippingWeight,
                    Condition = WalmartDefaults.ConditionNew,
                },
            };
        }

        /// <summary>
        /// Builds a Walmart item feed for price and inventory updates
        /// </summary>
        public static MpItemFeed BuildFeed(IEnumerable<MpItem> items)
        {
            // ToList evaluates a lazy sequence once, here, so the feed holds a fixed list.
            return new MpItemFeed
            {
                Header = new MpItemFeedHeader
                {
                    SellingChannel = WalmartDefaults.ItemFeedSellingChannel,
                    Version = WalmartDefaults.ItemFeedVersion,
                    Locale = WalmartDefaults.ItemFeedLocale,
                    ProcessMode = WalmartDefaults.ItemFeedProcessMode,
                    Subset = WalmartDefaults.ItemFeedSubset,
                },
                Items = items.ToList(),
            };
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the seller SKU for a product or combination
        /// </summary>
        public virtual string GetSellerSku(WalmartAccount account, Product product, ProductAttributeCombination combination = null)
        {
            // A null prefix means no prefix.
            var prefix = account.SkuPrefix?.Trim() ?? string.Empty;

            var productValue = GetProductKeyValue(account.ProductKey, product);

            // A product without a key value gets an empty SKU rather than a SKU made of the prefix
            // alone.
            if (combination == null)
                return string.IsNullOrEmpty(productValue) ? string.Empty : prefix + productValue;

            // For example, with prefix "WM-", key Sku, an empty combination SKU, product SKU "ABC"
            // and combination id 17, the result is "WM-ABC-17".
            var combinationValue = GetCombinationKeyValue(account.ProductKey, combination);
            if (!string.IsNullOrEmpty(combinationValue))
                return prefix + combinationValue;

            if (!string.IsNullOrEmpty(productValue))
                return $"{prefix}{productValue}-{combination.Id}";

            // Both values empty gives an empty SKU.
            return string.Empty;
        }

        /// <summary>
        /// Gets the normalized GTIN for a product or combination
        /// </summary>
        public virtual string GetGtin(Product product, ProductAttributeCombination combination = null)
        {
            // When a combination is given, only its GTIN is used, so an empty combination GTIN
            // gives null even if the product has one.
            return NormalizeGtin(combination != null ? combination.Gtin : product?.Gtin);
        }

        /// <summary>
        /// Checks whether a product can be listed on the marketplace
        /// </summary>
        public virtual bool IsAvailable(Product product)
        {
            if (product == null || product.Deleted || !product.Published || product.DisableBuyButton)
                return false;

            // The time is read once so both date checks compare against the same instant; bounds
            // equal to now count as available.
            var now = DateTime.UtcNow;

            if (product.AvailableStartDateTimeUtc.HasValue && product.AvailableStartDateTimeUtc.Value > now)
                return false;

            if (product.AvailableEndDateTimeUtc.HasValue && product.AvailableEndDateTimeUtc.Value < now)
                return false;

            return true;
        }

        /// <summary>
        /// Gets the currency the marketplace prices are submitted in
        /// </summary>
        public virtual async Task<Currency> GetPriceCurrencyAsync()
        {
            return await _currencyService.GetCurrencyByCodeAsync(WalmartDefaults.CurrencyCode);
        }

        /// <summary>
        /// Gets the marketplace price for a product or combination
        /// </summary>
        public virtual async Task<(decimal? price, string error)> GetPriceAsync(
            WalmartAccount account, Currency usdCurrency, Product product, ProductAttributeCombination combination)
        {
            // Failures are returned as an error string in the tuple, not thrown.
            if (product == null)
                return (null, "Product not found");

            if (usdCurrency == null)
                return (null, $"Currency {WalmartDefaults.CurrencyCode} is not installed in the store");

            var price = product.Price;

            if (combination != null)
            {
                // An overridden price replaces the base price and skips all attribute adjustments.
                if (combination.OverriddenPrice.HasValue)
                {
                    price = combination.OverriddenPrice.Value;
                }
                else if (!string.IsNullOrEmpty(combination.AttributesXml))
                {
                    var attributeValues = await _productAttributeParser.ParseProductAttributeValuesAsync(combination.AttributesXml);
                    foreach (var attributeValue in attributeValues)
                    {
                        // Percentage adjustments are taken from product.Price, not the running
                        // total. For example, price 20 with +10% and +2 gives 20 + 2 + 2 = 24.
                        price += attributeValue.PriceAdjustmentUsePercentage
                            ? product.Price * attributeValue.PriceAdjustment / 100
                            : attributeValue.PriceAdjustment;
                    }
                }
            }

            // The markup applies before currency conversion, so 24 with a 25% markup gives 30.
            // Rounding to two places is away from zero, so 12.345 becomes 12.35.
            price *= 1 + account.PriceMarkupPercent / 100;
            price = await _currencyService.ConvertFromPrimaryStoreCurrencyAsync(price, usdCurrency);
            price = Math.Round(price, 2, MidpointRounding.AwayFromZero);

            // This also catches tiny positive prices, since 0.004 rounds to 0.00.
            if (price <= decimal.Zero)
                return (null, "Price is not set");

            return (price, null);
        }

        /// <summary>
        /// Gets the shipping weight in pounds
        /// </summary>
        public virtual async Task<decimal> GetShippingWeightAsync(WalmartAccount account, Product product)
        {
            // The account default wins when positive; otherwise the plugin-wide default is used.
            var defaultWeight = account.DefaultShippingWeight > decimal.Zero ? account.DefaultShippingWeight : WalmartDefaults.DefaultShippingWeight;

            if (product == null || product.Weight <= decimal.Zero)
                return Math.Round(defaultWeight, 3, MidpointRounding.AwayFromZero);

            // If the store has no pound measure, the default weight is returned instead of an
            // unconverted value.
            var poundsMeasure = await _measureService.GetMeasureWeightBySystemKeywordAsync(WalmartDefaults.PoundSystemKeyword);
            if (poundsMeasure == null)
                return Math.Round(defaultWeight, 3, MidpointRounding.AwayFromZero);

            var weightInPounds = Math.Round(await _measureService.ConvertFromPrimaryMeasureWeightAsync(product.Weight, poundsMeasure), 3, MidpointRounding.AwayFromZero);

            // A converted weight below the minimum, after rounding to three places, is replaced by
            // the default weight.
            return weightInPounds < WalmartDefaults.MinShippingWeight ? Math.Round(defaultWeight, 3, MidpointRounding.AwayFromZero) : weightInPounds;
        }

        /// <summary>
        /// Gets the inventory quantity for a product or combination
        /// </summary>
        public virtual async Task<int> GetQuantityAsync(WalmartAccount account, Product product, ProductAttributeCombination combination, bool isCombinationRow)
        {
            // Unavailable products report zero stock, so they are zeroed on the marketplace.
            if (!IsAvailable(product))
                return 0;

            // A row meant for a combination that no longer exists reports zero.
            if (isCombinationRow && combination == null)
                return 0;

            int stock;
            // ManageStock uses the product's total stock even for a combination row.
            // ManageStockByAttributes reads the combination's stock, which is 0 without one.
            // Untracked methods use the account's DefaultQuantity.
            switch (product.ManageInventoryMethod)
            {
                case ManageInventoryMethod.ManageStock:
                    stock = await _productService.GetTotalStockQuantityAsync(product);
                    break;
                case ManageInventoryMethod.ManageStockByAttributes:
                    stock = combination?.StockQuantity ?? 0;
                    break;
                default:
                    stock = account.DefaultQuantity;
                    break;
            }

            // A negative reserve counts as zero, and a MaxQuantity of 0 or below means no cap. For
            // example, stock 10, reserve 3 and max 5 gives 7, then 5.
            stock -= Math.Max(0, account.QuantityReserve);

            if (account.MaxQuantity > 0)
                stock = Math.Min(stock, account.MaxQuantity);

            // A reserve larger than the stock would go negative, so the result is clamped to 0.
            return Math.Max(0, stock);
        }

        #endregion
    }
}
