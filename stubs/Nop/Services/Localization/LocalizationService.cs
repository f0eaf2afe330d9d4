// Stand-in for nopCommerce: Nop.Services.Localization.LocalizationService.

using Nop.Core;
using Nop.Core.Domain.Localization;
using Nop.Data;

namespace Nop.Services.Localization;

/// <summary>
/// Provides information about localization: locale string resources per language
/// </summary>
public partial class LocalizationService : ILocalizationService
{
    #region Fields

    protected readonly ILanguageService _languageService;
    protected readonly IRepository<LocaleStringResource> _lsrRepository;
    protected readonly IWorkContext _workContext;

    #endregion

    #region Ctor

    public LocalizationService(ILanguageService languageService,
        IRepository<LocaleStringResource> lsrRepository,
        IWorkContext workContext)
    {
        _languageService = languageService;
        _lsrRepository = lsrRepository;
        _workContext = workContext;
    }

    #endregion

    #region Utilities

    /// <summary>
    /// Gets the value of a resource for the working language
    /// </summary>
    /// <param name="resourceKey">A string representing a resource key</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the value, or null when there is none</returns>
    protected virtual async Task<string> FindResourceValueAsync(string resourceKey)
    {
        var language = await _workContext.GetWorkingLanguageAsync();
        if (language == null || string.IsNullOrEmpty(resourceKey))
            return null;

        var resourceName = resourceKey.Trim().ToLowerInvariant();
        var resource = await _lsrRepository.Table
            .FirstOrDefaultAsync(lsr => lsr.LanguageId == language.Id && lsr.ResourceName == resourceName);

        return resource?.ResourceValue;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gets a resource string based on the specified resource key, for the working language
    /// </summary>
    /// <param name="resourceKey">A string representing a resource key</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the resource value, or the key when there is none</returns>
    public virtual async Task<string> GetResourceAsync(string resourceKey)
    {
        return await FindResourceValueAsync(resourceKey) ?? resourceKey;
    }

    /// <summary>
    /// Get localized value of enum
    /// </summary>
    /// <typeparam name="TEnum">Enum type</typeparam>
    /// <param name="enumValue">Enum value</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the localized value</returns>
    public virtual async Task<string> GetLocalizedEnumAsync<TEnum>(TEnum enumValue) where TEnum : struct
    {
        if (!typeof(TEnum).IsEnum)
            throw new ArgumentException("T must be an enumerated type");

        //localized value
        var resourceName = $"Enums.{typeof(TEnum)}.{enumValue}";
        var result = await FindResourceValueAsync(resourceName);

        //no value found, use the name of the value
        return string.IsNullOrEmpty(result) ? enumValue.ToString() : result;
    }

    /// <summary>
    /// Add locale resources
    /// </summary>
    /// <param name="resources">Resource name-value pairs</param>
    /// <param name="languageId">Language identifier; pass null to add the passed resources for all languages</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task AddOrUpdateLocaleResourceAsync(IDictionary<string, string> resources, int? languageId = null)
    {
        var languageIds = languageId.HasValue
            ? new List<int> { languageId.Value }
            : (await _languageService.GetAllLanguagesAsync(showHidden: true)).Select(language => language.Id).ToList();

        foreach (var id in languageIds)
        {
            foreach (var (key, value) in resources)
            {
                var resourceName = key.Trim().ToLowerInvariant();
                var resource = await _lsrRepository.Table
                    .FirstOrDefaultAsync(lsr => lsr.LanguageId == id && lsr.ResourceName == resourceName);

                if (resource != null)
                {
                    resource.ResourceValue = value;
                    await _lsrRepository.UpdateAsync(resource);
                }
                else
                    await _lsrRepository.InsertAsync(new LocaleStringResource { LanguageId = id, ResourceName = resourceName, ResourceValue = value });
            }
        }
    }

    /// <summary>
    /// Delete locale resources
    /// </summary>
    /// <param name="resourceNamePrefix">Resource name prefix</param>
    /// <param name="languageId">Language identifier; pass null to delete the passed resources from all languages</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task DeleteLocaleResourcesAsync(string resourceNamePrefix, int? languageId = null)
    {
        var prefix = resourceNamePrefix.Trim().ToLowerInvariant();

        await _lsrRepository.DeleteAsync(lsr => (!languageId.HasValue || lsr.LanguageId == languageId.Value)
            && lsr.ResourceName.StartsWith(prefix, StringComparison.Ordinal));
    }

    #endregion
}
