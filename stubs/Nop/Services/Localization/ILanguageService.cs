// Stand-in for nopCommerce: Nop.Services.Localization.ILanguageService.

using Nop.Core.Domain.Localization;

namespace Nop.Services.Localization;

/// <summary>
/// Language service interface
/// </summary>
public partial interface ILanguageService
{
    /// <summary>
    /// Gets all languages
    /// </summary>
    /// <param name="showHidden">A value indicating whether to show hidden records</param>
    /// <param name="storeId">Load records allowed only in a specified store; pass 0 to load all records</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the languages</returns>
    Task<IList<Language>> GetAllLanguagesAsync(bool showHidden = false, int storeId = 0);
}
