// Stand-in for nopCommerce: Nop.Services.Directory.ICurrencyService.

using Nop.Core.Domain.Directory;

namespace Nop.Services.Directory;

/// <summary>
/// Currency service interface
/// </summary>
public partial interface ICurrencyService
{
    /// <summary>
    /// Gets a currency
    /// </summary>
    /// <param name="currencyId">Currency identifier</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the currency</returns>
    Task<Currency> GetCurrencyByIdAsync(int currencyId);

    /// <summary>
    /// Gets a currency by code
    /// </summary>
    /// <param name="currencyCode">Currency code</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the currency</returns>
    Task<Currency> GetCurrencyByCodeAsync(string currencyCode);

    /// <summary>
    /// Converts currency
    /// </summary>
    /// <param name="amount">Amount</param>
    /// <param name="sourceCurrencyCode">Source currency code</param>
    /// <param name="targetCurrencyCode">Target currency code</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the converted value</returns>
    Task<decimal> ConvertCurrencyAsync(decimal amount, Currency sourceCurrencyCode, Currency targetCurrencyCode);

    /// <summary>
    /// Converts from primary store currency
    /// </summary>
    /// <param name="amount">Amount</param>
    /// <param name="targetCurrencyCode">Target currency code</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the converted value</returns>
    Task<decimal> ConvertFromPrimaryStoreCurrencyAsync(decimal amount, Currency targetCurrencyCode);
}
