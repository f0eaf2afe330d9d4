// Stand-in for nopCommerce: Nop.Services.Directory.CountryService.

using Nop.Core.Domain.Directory;
using Nop.Data;

namespace Nop.Services.Directory;

/// <summary>
/// Country service
/// </summary>
public partial class CountryService : ICountryService
{
    #region Fields

    protected readonly IRepository<Country> _countryRepository;

    #endregion

    #region Ctor

    public CountryService(IRepository<Country> countryRepository)
    {
        _countryRepository = countryRepository;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gets a country by two letter ISO code
    /// </summary>
    /// <param name="twoLetterIsoCode">Country two letter ISO code</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the country</returns>
    public virtual async Task<Country> GetCountryByTwoLetterIsoCodeAsync(string twoLetterIsoCode)
    {
        if (string.IsNullOrEmpty(twoLetterIsoCode))
            return null;

        return await _countryRepository.Table
            .FirstOrDefaultAsync(country => string.Equals(country.TwoLetterIsoCode, twoLetterIsoCode, StringComparison.InvariantCultureIgnoreCase));
    }

    /// <summary>
    /// Gets a country by three letter ISO code
    /// </summary>
    /// <param name="threeLetterIsoCode">Country three letter ISO code</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the country</returns>
    public virtual async Task<Country> GetCountryByThreeLetterIsoCodeAsync(string threeLetterIsoCode)
    {
        if (string.IsNullOrEmpty(threeLetterIsoCode))
            return null;

        return await _countryRepository.Table
            .FirstOrDefaultAsync(country => string.Equals(country.ThreeLetterIsoCode, threeLetterIsoCode, StringComparison.InvariantCultureIgnoreCase));
    }

    #endregion
}
