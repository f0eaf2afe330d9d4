// Stand-in for nopCommerce: Nop.Services.Directory.StateProvinceService.

using Nop.Core.Domain.Directory;
using Nop.Data;

namespace Nop.Services.Directory;

/// <summary>
/// State province service
/// </summary>
public partial class StateProvinceService : IStateProvinceService
{
    #region Fields

    protected readonly IRepository<StateProvince> _stateProvinceRepository;

    #endregion

    #region Ctor

    public StateProvinceService(IRepository<StateProvince> stateProvinceRepository)
    {
        _stateProvinceRepository = stateProvinceRepository;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gets a state/province by abbreviation
    /// </summary>
    /// <param name="abbreviation">The state/province abbreviation</param>
    /// <param name="countryId">Country identifier; pass null to load the state regardless of a country</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the state/province</returns>
    public virtual async Task<StateProvince> GetStateProvinceByAbbreviationAsync(string abbreviation, int? countryId = null)
    {
        if (string.IsNullOrEmpty(abbreviation))
            return null;

        var query = _stateProvinceRepository.Table
            .Where(state => string.Equals(state.Abbreviation, abbreviation, StringComparison.InvariantCultureIgnoreCase));

        //filter by country
        if (countryId.HasValue)
            query = query.Where(state => state.CountryId == countryId.Value);

        return await query.FirstOrDefaultAsync();
    }

    /// <summary>
    /// Gets a state/province collection by country identifier
    /// </summary>
    /// <param name="countryId">Country identifier</param>
    /// <param name="languageId">Language identifier of localized names (the stand-in keeps no localized names)</param>
    /// <param name="showHidden">A value indicating whether to show hidden records</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the states</returns>
    public virtual async Task<IList<StateProvince>> GetStateProvincesByCountryIdAsync(int countryId, int languageId = 0, bool showHidden = false)
    {
        return await _stateProvinceRepository.GetAllAsync(query => query
            .Where(state => state.CountryId == countryId && (showHidden || state.Published))
            .OrderBy(state => state.Name));
    }

    #endregion
}
