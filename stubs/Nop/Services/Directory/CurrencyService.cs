// Stand-in for nopCommerce: Nop.Services.Directory.CurrencyService.

using Nop.Core;
using Nop.Core.Domain.Directory;
using Nop.Data;

namespace Nop.Services.Directory;

/// <summary>
/// Currency service: conversions by the exchange rates of the currencies
/// </summary>
public partial class CurrencyService : ICurrencyService
{
    #region Fields

    protected readonly CurrencySettings _currencySettings;
    protected readonly IRepository<Currency> _currencyRepository;

    #endregion

    #region Ctor

    public CurrencyService(CurrencySettings currencySettings,
        IRepository<Currency> currencyRepository)
    {
        _currencySettings = currencySettings;
        _currencyRepository = currencyRepository;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gets a currency
    /// </summary>
    /// <param name="currencyId">Currency identifier</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the currency</returns>
    public virtual async Task<Currency> GetCurrencyByIdAsync(int currencyId)
    {
        return await _currencyRepository.GetByIdAsync(currencyId);
    }

    /// <summary>
    /// Gets a currency by code
    /// </summary>
    /// <param name="currencyCode">Currency code</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the currency</returns>
    public virtual async Task<Currency> GetCurrencyByCodeAsync(string currencyCode)
    {
        if (string.IsNullOrEmpty(currencyCode))
            return null;

        return await _currencyRepository.Table
            .FirstOrDefaultAsync(currency => string.Equals(currency.CurrencyCode, currencyCode, StringComparison.InvariantCultureIgnoreCase));
    }

    /// <summary>
    /// Converts currency: the rates are relative to the primary exchange rate currency
    /// </summary>
    /// <param name="amount">Amount</param>
    /// <param name="sourceCurrencyCode">Source currency code</param>
    /// <param name="targetCurrencyCode">Target currency code</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the converted value</returns>
    public virtual Task<decimal> ConvertCurrencyAsync(decimal amount, Currency sourceCurrencyCode, Currency targetCurrencyCode)
    {
        ArgumentNullException.ThrowIfNull(sourceCurrencyCode);
        ArgumentNullException.ThrowIfNull(targetCurrencyCode);

        if (amount == decimal.Zero || sourceCurrencyCode.Id == targetCurrencyCode.Id)
            return Task.FromResult(amount);

        if (sourceCurrencyCode.Rate == decimal.Zero)
            throw new NopException($"Exchange rate not found for currency [{sourceCurrencyCode.Name}]");

        return Task.FromResult(amount / sourceCurrencyCode.Rate * targetCurrencyCode.Rate);
    }

    /// <summary>
    /// Converts from primary store currency
    /// </summary>
    /// <param name="amount">Amount</param>
    /// <param name="targetCurrencyCode">Target currency code</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the converted value</returns>
    public virtual async Task<decimal> ConvertFromPrimaryStoreCurrencyAsync(decimal amount, Currency targetCurrencyCode)
    {
        var primaryStoreCurrency = await GetCurrencyByIdAsync(_currencySettings.PrimaryStoreCurrencyId)
            ?? throw new NopException("Primary store currency cannot be loaded");

        return await ConvertCurrencyAsync(amount, primaryStoreCurrency, targetCurrencyCode);
    }

    #endregion
}
