// Stand-in for nopCommerce: Nop.Services.Localization.LanguageService.

using Nop.Core.Domain.Localization;
using Nop.Data;
using Nop.Services.Stores;

namespace Nop.Services.Localization;

/// <summary>
/// Language service
/// </summary>
public partial class LanguageService : ILanguageService
{
    #region Fields

    protected readonly IRepository<Language> _languageRepository;
    protected readonly IStoreMappingService _storeMappingService;

    #endregion

    #region Ctor

    public LanguageService(IRepository<Language> languageRepository,
        IStoreMappingService storeMappingService)
    {
        _languageRepository = languageRepository;
        _storeMappingService = storeMappingService;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gets all languages
    /// </summary>
    /// <param name="showHidden">A value indicating whether to show hidden records</param>
    /// <param name="storeId">Load records allowed only in a specified store; pass 0 to load all records</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the languages</returns>
    public virtual async Task<IList<Language>> GetAllLanguagesAsync(bool showHidden = false, int storeId = 0)
    {
        var languages = await _languageRepository.GetAllAsync(query =>
        {
            if (!showHidden)
                query = query.Where(language => language.Published);

            return query.OrderBy(language => language.DisplayOrder).ThenBy(language => language.Id);
        });

        if (storeId == 0)
            return languages;

        //filter by store
        var result = new List<Language>();
        foreach (var language in languages)
        {
            if (await _storeMappingService.AuthorizeAsync(language, storeId))
                result.Add(language);
        }

        return result;
    }

    #endregion
}
