// Stand-in for nopCommerce: Nop.Services.Directory.IStateProvinceService.

using Nop.Core.Domain.Directory;

namespace Nop.Services.Directory;

/// <summary>
/// State province service interface
/// </summary>
public partial interface IStateProvinceService
{
    /// <summary>
    /// Gets a state/province by abbreviation
    /// </summary>
    /// <param name="abbreviation">The state/province abbreviation</param>
    /// <param name="countryId">Country identifier; pass null to load the state regardless of a country</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the state/province</returns>
    Task<StateProvince> GetStateProvinceByAbbreviationAsync(string abbreviation, int? countryId = null);

    /// <summary>
    /// Gets a state/province collection by country identifier
    /// </summary>
    /// <param name="countryId">Country identifier</param>
    /// <param name="languageId">Language identifier of localized names (the stand-in keeps no localized names)</param>
    /// <param name="showHidden">A value indicating whether to show hidden records</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the states</returns>
    Task<IList<StateProvince>> GetStateProvincesByCountryIdAsync(int countryId, int languageId = 0, bool showHidden = false);
}
