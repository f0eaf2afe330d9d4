// Stand-in for nopCommerce: Nop.Services.Localization.ILocalizationService.

namespace Nop.Services.Localization;

/// <summary>
/// Localization manager interface
/// </summary>
public partial interface ILocalizationService
{
    /// <summary>
    /// Gets a resource string based on the specified resource key, for the working language
    /// </summary>
    /// <param name="resourceKey">A string representing a resource key</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the resource value, or the key when there is none</returns>
    Task<string> GetResourceAsync(string resourceKey);

    /// <summary>
    /// Get localized value of enum
    /// </summary>
    /// <typeparam name="TEnum">Enum type</typeparam>
    /// <param name="enumValue">Enum value</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the localized value</returns>
    Task<string> GetLocalizedEnumAsync<TEnum>(TEnum enumValue) where TEnum : struct;

    /// <summary>
    /// Add locale resources
    /// </summary>
    /// <param name="resources">Resource name-value pairs</param>
    /// <param name="languageId">Language identifier; pass null to add the passed resources for all languages</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    Task AddOrUpdateLocaleResourceAsync(IDictionary<string, string> resources, int? languageId = null);

    /// <summary>
    /// Delete locale resources
    /// </summary>
    /// <param name="resourceNamePrefix">Resource name prefix</param>
    /// <param name="languageId">Language identifier; pass null to delete the passed resources from all languages</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    Task DeleteLocaleResourcesAsync(string resourceNamePrefix, int? languageId = null);
}
