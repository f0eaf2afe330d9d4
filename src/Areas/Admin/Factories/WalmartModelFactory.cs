using System.Globalization;
using MelveVo.Plugin.Marketplace.Walmart.Areas.Admin.Models;
using MelveVo.Plugin.Marketplace.Walmart.Domain;
using Nop.Core.Domain.Catalog;
using Nop.Services.Helpers;
using Nop.Services.Localization;

namespace MelveVo.Plugin.Marketplace.Walmart.Areas.Admin.Factories;

/// <summary>
/// Represents the factory of the Walmart admin models
/// </summary>
public class WalmartModelFactory
{
    #region Fields

    protected readonly IDateTimeHelper _dateTimeHelper;
    protected readonly ILocalizationService _localizationService;

    #endregion

    #region Ctor

    public WalmartModelFactory(IDateTimeHelper dateTimeHelper,
        ILocalizationService localizationService)
    {
        _dateTimeHelper = dateTimeHelper;
        _localizationService = localizationService;
    }

    #endregion

    #region Utilities

    /// <summary>
    /// Converts a UTC date to the time of the current user
    /// </summary>
    /// <param name="value">UTC date</param>
    /// <returns>A task that represents the asynchronous operation; the result contains the user time, null for no date</returns>
    protected virtual async Task<DateTime?> ConvertToUserTimeAsync(DateTime? value)
    {
        return value is null ? null : await _dateTimeHelper.ConvertToUserTimeAsync(value.Value, DateTimeKind.Utc);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gets the name an account is shown under
    /// </summary>
    /// <param name="account">Walmart account</param>
    /// <returns>Account name, marked when the account works with the sandbox</returns>
    public static string GetAccountDisplayName(WalmartAccount account)
    {
        var name = string.IsNullOrWhiteSpace(account.Name) ? $"#{account.Id}" : account.Name;

        return account.UseSandbox ? $"{name} (sandbox)" : name;
    }

    /// <summary>
    /// Prepares the listing model
    /// </summary>
    /// <param name="listing">Walmart listing</param>
    /// <param name="product">Product of the listing</param>
    /// <returns>A task that represents the asynchronous operation; the result contains the listing model</returns>
    public virtual async Task<ListingModel> PrepareListingModelAsync(WalmartListing listing, Product product)
    {
        return new ListingModel
        {
            Id = listing.Id,
            AccountId = listing.AccountId,
            ProductId = listing.ProductId,
            ProductName = product.Name,
            CombinationId = listing.CombinationId,
            Sku = listing.Sku,
            Gtin = listing.Gtin,
            Wpid = listing.Wpid,
            ItemUrl = WalmartDefaults.GetProductUrl(listing.ItemId),
            InFeed = !string.IsNullOrEmpty(listing.FeedId),
            StatusId = listing.StatusId,
            Status = await _localizationService.GetLocalizedEnumAsync(listing.Status),
            PublishedStatus = listing.PublishedStatus,
            LifecycleStatus = listing.LifecycleStatus,
            LastPrice = listing.LastPrice.HasValue
                ? $"{listing.LastPrice.Value.ToString("0.00", CultureInfo.InvariantCulture)} {WalmartDefaults.CurrencyCode}"
                : null,
            LastQuantity = listing.LastQuantity,
            LastError = listing.LastError,
            LastReasons = listing.LastReasons,
            Attempts = listing.Attempts,
            NextAttemptOn = await ConvertToUserTimeAsync(listing.NextAttemptOnUtc),
            SubmittedOn = await ConvertToUserTimeAsync(listing.SubmittedOnUtc),
            LastStatusCheck = await ConvertToUserTimeAsync(listing.LastStatusCheckUtc),
            UpdatedOn = await _dateTimeHelper.ConvertToUserTimeAsync(listing.UpdatedOnUtc, DateTimeKind.Utc)
        };
    }

    #endregion
}
