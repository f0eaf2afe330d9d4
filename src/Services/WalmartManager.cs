/*
 * Coordinates the Walmart marketplace integration for a nopCommerce store, with every collaborator
 * supplied through the constructor. Small helpers handle debug logging, order notes, license
 * checks, account filtering and retry delay lookup. The connection test requests token detail,
 * stores the formatted scopes on the account, compares them with the required scopes and asks for
 * an item count, then logs one summary entry. Listing members judge product eligibility and manage
 * placeholder "skipped" listings, which are matched by Sku prefix and empty GTIN/WPID. Settings
 * are reloaded through LoadSettingsAsync on each use, so nothing here caches configuration between
 * calls.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using MelveVo.Plugin.Marketplace.Walmart.Api;
using MelveVo.Plugin.Marketplace.Walmart.Domain;
using MelveVo.Plugin.Marketplace.Walmart.Logger;
using Newtonsoft.Json;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Payments;
using Nop.Core.Domain.ScheduleTasks;
using Nop.Core.Domain.Tax;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Stores;
using Nop.Core.Events;
using Nop.Services.Catalog;
using Nop.Services.Common;
using Nop.Services.Configuration;
using Nop.Services.Directory;
using Nop.Services.Helpers;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Orders;
using Nop.Services.Security;
using Nop.Services.Shipping;
using Nop.Services.Stores;
using Nop.Services.Customers;
using Nop.Data;
using Nop.Core.Infrastructure;
using MelveVo.Plugin.Marketplace.Walmart;

namespace MelveVo.Plugin.Marketplace.Walmart.Services;

/// <summary>
/// Walmart marketplace manager — core service coordinating all Walmart operations
/// </summary>
public partial class WalmartManager
{
    #region Fields

    /// <summary>
    /// All dependencies are readonly and set once in the constructor; the class holds no other
    /// mutable state of its own.
    /// </summary>
    protected readonly AddressSettings _addressSettings;
    protected readonly CurrencySettings _currencySettings;
    protected readonly CustomerSettings _customerSettings;
    protected readonly ZENDATRALogger _zendatraLogger;
    protected readonly IAddressService _addressService;
    protected readonly ICountryService _countryService;
    protected readonly ICurrencyService _currencyService;
    protected readonly ICustomerService _customerService;
    protected readonly ICustomNumberFormatter _customNumberFormatter;
    protected readonly IEncryptionService _encryptionService;
    protected readonly IEventPublisher _eventPublisher;
    protected readonly IGenericAttributeService _genericAttributeService;
    protected readonly ILanguageService _languageService;
    protected readonly ILocalizationService _localizationService;
    protected readonly Nop.Services.Logging.ILogger _logger;
    protected readonly IOrderProcessingService _orderProcessingService;
    protected readonly IOrderService _orderService;
    protected readonly IProductAttributeFormatter _productAttributeFormatter;
    protected readonly IProductAttributeService _productAttributeService;
    protected readonly IProductService _productService;
    protected readonly IRepository<Product> _productRepository;
    protected readonly IRepository<ProductAttributeCombination> _productAttributeCombinationRepository;
    protected readonly ISettingService _settingService;
    protected readonly IShipmentService _shipmentService;
    protected readonly IStateProvinceService _stateProvinceService;
    protected readonly IStoreMappingService _storeMappingService;
    protected readonly IStoreService _storeService;
    protected readonly TaxSettings _taxSettings;
    protected readonly WalmartAccountService _accountService;
    protected readonly WalmartHttpClient _walmartHttpClient;
    protected readonly WalmartListingBuilder _listingBuilder;
    protected readonly WalmartListingService _listingService;
    protected readonly WalmartLogService _logService;
    protected readonly WalmartOrderService _walmartOrderService;
    /// <summary>
    /// In this class, consulted only by CheckLicenseAsync for the license status and its message.
    /// </summary>
    protected readonly TestDataPlugin _vsn;

    #endregion

    #region Ctor

    /// <summary>
    /// Assigns each dependency as given, without null checks, so a null argument only fails when a
    /// member first uses that field.
    /// </summary>
    public WalmartManager(AddressSettings addressSettings,
        CurrencySettings currencySettings,
        CustomerSettings customerSettings,
        ZENDATRALogger zendatraLogger,
        IAddressService addressService,
        ICountryService countryService,
        ICurrencyService currencyService,
        ICustomerService customerService,
        ICustomNumberFormatter customNumberFormatter,
        IEncryptionService encryptionService,
        IEventPublisher eventPublisher,
        IGenericAttributeService genericAttributeService,
        ILanguageService languageService,
        ILocalizationService localizationService,
        Nop.Services.Logging.ILogger logger,
        IOrderProcessingService orderProcessingService,
        IOrderService orderService,
        IProductAttributeFormatter productAttributeFormatter,
        IProductAttributeService productAttributeService,
        IProductService productService,
        IRepository<Product> productRepository,
        IRepository<ProductAttributeCombination> productAttributeCombinationRepository,
        ISettingService settingService,
        IShipmentService shipmentService,
        IStateProvinceService stateProvinceService,
        IStoreMappingService storeMappingService,
        IStoreService storeService,
        TaxSettings taxSettings,
        WalmartAccountService accountService,
        WalmartHttpClient walmartHttpClient,
        WalmartListingBuilder listingBuilder,
        WalmartListingService listingService,
        WalmartLogService logService,
        WalmartOrderService walmartOrderService,
        TestDataPlugin vsn)
    {
        _addressSettings = addressSettings;
        _currencySettings = currencySettings;
        _customerSettings = customerSettings;
        _zendatraLogger = zendatraLogger;
        _addressService = addressService;
        _countryService = countryService;
        _currencyService = currencyService;
        _customerService = customerService;
        _customNumberFormatter = customNumberFormatter;
        _encryptionService = encryptionService;
        _eventPublisher = eventPublisher;
        _genericAttributeService = genericAttributeService;
        _languageService = languageService;
        _localizationService = localizationService;
        _logger = logger;
        _orderProcessingService = orderProcessingService;
        _orderService = orderService;
        _productAttributeFormatter = productAttributeFormatter;
        _productAttributeService = productAttributeService;
        _productService = productService;
        _productRepository = productRepository;
        _productAttributeCombinationRepository = productAttributeCombinationRepository;
        _settingService = settingService;
        _shipmentService = shipmentService;
        _stateProvinceService = stateProvinceService;
        _storeMappingService = storeMappingService;
        _storeService = storeService;
        _taxSettings = taxSettings;
        _accountService = accountService;
        _walmartHttpClient = walmartHttpClient;
        _listingBuilder = listingBuilder;
        _listingService = listingService;
        _logService = logService;
        _walmartOrderService = walmartOrderService;
        _vsn = vsn;
    }

    #endregion

    #region Methods - General Helpers

    /// <summary>
    /// Settings are loaded on every call, so switching showDebugInfo takes effect at once; when it
    /// is off the message is dropped silently.
    /// </summary>
    protected async Task LogMessageAsync(string message)
    {
        WalmartMarketplaceSettings settings = await LoadSettingsAsync();
        if (settings.showDebugInfo)
        {
            await _zendatraLogger.LogMessageAsync(message);
        }
    }
    /// <summary>
    /// Ids of zero or below are ignored without error, so a caller holding an order that has not
    /// been saved yet does not need to check first.
    /// </summary>
    protected async Task AddOrderNoteAsync(int orderId, string note)
    {
        if (orderId <= 0)
        {
            return;
        }

        // The "[Walmart] " prefix marks plugin notes, and DisplayToCustomer is false so they stay
        // internal; the timestamp is UTC.
        await _orderService.InsertOrderNoteAsync(new OrderNote
        {
            OrderId = orderId,
            Note = "[Walmart] " + note,
            DisplayToCustomer = false,
            CreatedOnUtc = DateTime.UtcNow
        });
    }

    /// <summary>
    /// Returns a non-null message when the configured license is no longer active.
    /// </summary>
    protected async Task<string> CheckLicenseAsync()
    {
        // A null result means the license is usable; only Expired and TrialExpired produce a
        // message, and any other status returns null.
        try
        {
            LicenseStatus status = await _vsn.GetLicenseStatusAsync();
            if (status == LicenseStatus.Expired || status == LicenseStatus.TrialExpired)
            {
                return await _vsn.GetMessageAboutLicenceAsync();
            }

            return null;
        }
        catch (Exception ex)
        {
            // A failing status lookup returns the exception text, so it yields a non-null result
            // just like an expired license.
            return ex.Message;
        }
    }

    /// <summary>
    /// Gets accounts that match an optional account and predicate.
    /// </summary>
    protected async Task<IList<WalmartAccount>> GetActiveAccountsAsync(int? accountId = null,
        Func<WalmartAccount, bool> predicate = null)
    {
        // The false argument is passed straight to GetAllAccountsAsync; beyond that, the only
        // filtering here is by id and predicate. An accountId that is null, 0 or negative applies
        // no id filter, so 0 returns every account, while 5 returns only the account with Id 5, or
        // an empty list. A null predicate also filters nothing.
        return (await _accountService.GetAllAccountsAsync(false))
            .Where(account => !accountId.HasValue || accountId.Value <= 0 || account.Id == accountId.Value)
            .Where(account => predicate == null || predicate(account))
            .ToList();
    }

    protected static TimeSpan GetRetryDelay(int attempts)
    {
        // Attempts are clamped to 1..Length and then shifted to a zero-based index. With three
        // delays, attempts 0 or 1 use index 0, attempts 2 uses index 1, and attempts 10 uses index
        // 2. RetryDelays must hold at least one entry, because Math.Clamp throws when its max is
        // below its min.
        return WalmartDefaults.RetryDelays[Math.Clamp(attempts, 1, WalmartDefaults.RetryDelays.Length) - 1];
    }

    protected static string FormatScopes(IDictionary<string, string> scopes)
    {
        // A null dictionary gives an empty string; otherwise {a: x, b: y} becomes "a = x, b = y",
        // in the dictionary's enumeration order.
        return scopes == null ? string.Empty : string.Join(", ", scopes.Select(scope => $"{scope.Key} = {scope.Value}"));
    }

    #endregion

    #region Methods - Settings & Connection

    public virtual async Task<WalmartMarketplaceSettings> LoadSettingsAsync()
    {
        // No caching here: each call reads the settings through the setting service.
        return await _settingService.LoadSettingAsync<WalmartMarketplaceSettings>();
    }

    public virtual async Task<(string Scopes, long? TotalItems, string Error, string Warning)> TestConnectionAsync(WalmartAccount account)
    {
        // A null account throws; missing credentials return an error tuple before any HTTP call,
        // and nothing is logged.
        ArgumentNullException.ThrowIfNull(account);

        if (!WalmartAccountService.HasCredentials(account))
        {
            return (null, null, "Client ID and Client Secret are required.", null);
        }

        // Token detail comes first. If it fails or returns no data, the failure is logged with the
        // response details and returned as the error, skipping the scope and item-count steps.
        WalmartResponse<TokenDetailResponse> tokenResponse = await _walmartHttpClient.GetTokenDetailAsync(account);
        if (!tokenResponse.IsSuccess || tokenResponse.Data == null)
        {
            string error = tokenResponse.Error ?? "Unable to fetch Walmart token detail.";
            await _logService.LogAsync(
                account,
                WalmartLogType.Connection,
                WalmartLogLevel.Error,
                "Token detail request failed: " + error,
                tokenResponse.FormatDetails());

            return (null, null, error, null);
        }

        // The scopes are written to the account object every time, but persisted only when it has
        // an Id above zero; an account not yet saved keeps them in memory only.
        string scopes = FormatScopes(tokenResponse.Data.Scopes);
        account.Scopes = scopes;
        if (account.Id > 0)
        {
            await _accountService.UpdateAccountAsync(account);
        }

        List<string> warnings = new();
        // A required scope counts as missing when it is absent or its value differs from
        // FullAccessScope, compared case-insensitively. Each is listed as "name = value", or "name
        // = missing" when absent. If the Scopes dictionary is null, every required scope is
        // reported as missing.
        IList<string> missingScopes = WalmartDefaults.RequiredScopes
            .Where(scope => tokenResponse.Data.Scopes?.TryGetValue(scope, out string value) != true ||
                !string.Equals(value, WalmartDefaults.FullAccessScope, StringComparison.InvariantCultureIgnoreCase))
            .Select(scope => scope + " = " + (tokenResponse.Data.Scopes?.TryGetValue(scope, out string value) == true ? value : "missing"))
            .ToList();

        if (missingScopes.Any())
        {
            warnings.Add("Missing Walmart scopes: " + string.Join(", ", missingScopes) + ".");
        }

        // Only an explicit false warns; a null IsValid, meaning not reported, adds no warning.
        if (tokenResponse.Data.IsValid == false)
        {
            warnings.Add("Walmart reports this token as invalid.");
        }

        long? totalItems = null;
        // The count prefers TotalItems, then the number of items returned, then 0. A failed
        // request becomes a warning only, so the test still reports success.
        WalmartResponse<ItemListResponse> itemResponse =
            await _walmartHttpClient.GetItemsAsync(account, null, 1);
        if (itemResponse.IsSuccess)
        {
            totalItems = itemResponse.Data?.TotalItems ?? itemResponse.Data?.Items?.Count ?? 0;
        }
        else
        {
            warnings.Add("Unable to load Walmart item count: " + itemResponse.Error);
            await _logService.LogAsync(account, WalmartLogType.Connection, WalmartLogLevel.Warning,
                "Item count request failed: " + itemResponse.Error, itemResponse.FormatDetails());
        }

        // Warnings are joined with spaces and the result is null when there are none; that choice
        // also selects the Information or Warning log level. A sandbox account with 12 items and
        // no warnings logs "Connection test succeeded. Sandbox. Scopes: … 12 items.". On this path
        // the returned Error is always null.
        string warning = warnings.Any() ? string.Join(" ", warnings) : null;
        await _logService.LogAsync(account, WalmartLogType.Connection,
            string.IsNullOrEmpty(warning) ? WalmartLogLevel.Information : WalmartLogLevel.Warning,
            $"Connection test succeeded.{(account.UseSandbox ? " Sandbox." : string.Empty)} Scopes: {scopes}{(totalItems != null ? $" {totalItems} items." : string.Empty)}{(string.IsNullOrEmpty(warning) ? string.Empty : " " + warning)}",
            tokenResponse.FormatDetails());

        return (scopes, totalItems, null, warning);
    }

    /// <summary>
    /// Deletes log records older than the configured retention window.
    /// </summary>
    public virtual async Task DeleteOldLogRecordsAsync()
    {
        // A retention of zero or less disables cleanup entirely. For example, 30 deletes records
        // older than now minus 30 days, in UTC.
        WalmartMarketplaceSettings settings = await LoadSettingsAsync();
        if (settings.LogRetentionDays <= 0)
        {
            return;
        }

        await _logService.DeleteOlderThanAsync(DateTime.UtcNow.AddDays(-settings.LogRetentionDays));
    }
    #endregion

    #region Methods - Listings

    /// <summary>
    /// Returns a human-readable reason why a product cannot be offered to Walmart, or
    /// null if the product is eligible.
    /// </summary>
    protected virtual async Task<string> GetIneligibilityReasonAsync(WalmartAccount account,
        Product product)
    {
        // Activity state — an inactive product can never be synced.
        if (product == null || product.Deleted)
        {
            return "Product deleted or missing.";
        }

        // Checks run in order and the first failure is returned. Only simple products qualify, so
        // grouped products are rejected here.
        if (product.ProductType != ProductType.SimpleProduct)
        {
            return "Product is not a simple product.";
        }

        if (!product.Published)
        {
            return "Product is not published.";
        }

        if (!product.VisibleIndividually)
        {
            return "Product is not visible individually.";
        }

        // Store authorization is tested against the account's StoreId. It is the last check, so
        // the service call is reached only by products that passed the cheaper in-memory tests.
        if (!await _storeMappingService.AuthorizeAsync(product, account.StoreId))
        {
            return "Product is not mapped to the configured store.";
        }

        return null;
    }

    /// <summary>
    /// Whether a listing row is a placeholder that records the product was skipped.
    /// </summary>
    protected static bool IsSkippedProductMarker(WalmartListing listing)
    {
        // All three must hold: no GTIN, no WPID, and a Sku starting with the marker prefix,
        // compared case-insensitively. A null listing or null Sku gives false.
        return listing != null
            && string.IsNullOrEmpty(listing.Gtin)
            && string.IsNullOrEmpty(listing.Wpid)
            && (listing.Sku?.StartsWith(WalmartDefaults.SkippedProductMarkerPrefix, StringComparison.InvariantCultureIgnoreCase) ?? false);
    }

    /// <summary>
    /// Whether the listing is known to Walmart.com: either we hold a WPID or the listing
    /// status is submitted, published or not published.
    /// </summary>
    protected static bool IsOnWalmart(WalmartListing listing)
    {
        // A WPID alone is enough whatever the status. The listing must not be null, since it is
        // dereferenced directly.
        return !string.IsNullOrEmpty(listing.Wpid)
            || listing.Status is WalmartListingStatus.Submitted or WalmartListingStatus.Published or WalmartListingStatus.NotPublished;
    }

    /// <summary>
    /// Serializes a reason payload for storage, returning null when there is nothing to store.
    /// </summary>
    protected static string SerializeReasons(object value)
    {
        // A null value gives null rather than the JSON text "null". Otherwise the output is
        // indented JSON with null properties omitted.
        return value == null
            ? null
            : JsonConvert.SerializeObject(value, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                Formatting = Newtonsoft.Json.Formatting.Indented
            });
    }

    /// <summary>
    /// Formats the first ingestion error code and description for a feed item.
    /// </summary>
    protected static string FormatFirstIngestionError(IngestionErrors errors)
    {
        // Only the first ingestion error is reported; a null container or list gives null.
        IngestionError error = errors?.IngestionError?.FirstOrDefault();
        if (error == null)
        {
            return null;
        }

        // With a blank code only the description is returned, which may itself be null. Otherwise
        // code "E1" with description "Bad" gives "Code: E1 Description: Bad". An empty description
        // leaves "Code: E1 Description:", because TrimEnd removes the trailing space.
        return string.IsNullOrWhiteSpace(error.Code)
            ? error.Description
            : $"Code: {error.Code} Description: {error.Description}".TrimEnd();
    }

    /// <summary>
    /// Stores a placeholder listing for a product we decided not to offer,
    /// so it can be reported and handled instead of being silently re-evaluated forever.
    /// </summary>
    protected virtual async Task SaveSkippedProductMarkerAsync(WalmartAccount account, Product product,
        IList<string> errors)
    {
        // The marker Sku is the prefix followed by the product id, so product 42 gets the prefix
        // plus "42"; this ties it to one product per account.
        string marker = $"{WalmartDefaults.SkippedProductMarkerPrefix}{product.Id}";
        DateTime now = DateTime.UtcNow;

        // Any existing listing for the product, real or placeholder, blocks insertion, as does a
        // listing already using the marker Sku. A product with a real listing therefore never gets
        // a marker, and repeated calls never add duplicates.
        bool exists = await _listingService.GetListingAsync(account.Id, product.Id) != null
            || await _listingService.GetListingBySkuAsync(account.Id, marker) != null;
        if (exists)
        {
            return;
        }

        // A null Gtin with the prefixed Sku is what IsSkippedProductMarker matches on. LastError
        // joins the reasons with spaces, appends the retry hint and is cut to 4000 characters.
        await _listingService.InsertListingAsync(new WalmartListing
        {
            AccountId = account.Id,
            ProductId = product.Id,
            CombinationId = 0,
            Sku = marker,
            Gtin = null,
            Status = WalmartListingStatus.Skipped,
            LastError = CommonHelper.EnsureMaximumLength(string.Join(" ", errors) + " [Retry later if blocked by Walmart side]", 4000),
            CreatedOnUtc = now,
            UpdatedOnUtc = now
        });
    }

    /// <summary>
    /// Removes placeholder listings previously recorded for a product.
    /// </summary>
    protected virtual async Task DeleteSkippedProductMarkerAsync(WalmartAccount account, int productId)
    {
        // Only the listing returned for this account and product is examined, and it is deleted
        // only if it matches the marker pattern, so real listings are left alone.
        WalmartListing listing = await _listingService.GetListingAsync(account.Id, productId);
        if (IsSkippedProductMarker(listing))
        {
            await _listingService.DeleteListingAsync(listing);
        }
    }
    #endregion
}
