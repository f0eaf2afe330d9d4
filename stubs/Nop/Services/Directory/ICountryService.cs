// Stand-in for nopCommerce: Nop.Services.Directory.ICountryService.

using Nop.Core.Domain.Directory;

namespace Nop.Services.Directory;

/// <summary>
/// Country service interface
/// </summary>
public partial interface ICountryService
{
    /// <summary>
    /// Gets a country by two letter ISO code
    /// </summary>
    /// <param name="twoLetterIsoCode">Country two letter ISO code</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the country</returns>
    Task<Country> GetCountryByTwoLetterIsoCodeAsync(string twoLetterIsoCode);

    /// <summary>
    /// Gets a country by three letter ISO code
    /// </summary>
    /// <param name="threeLetterIsoCode">Country three letter ISO code</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the country</returns>
    Task<Country> GetCountryByThreeLetterIsoCodeAsync(string threeLetterIsoCode);
}
