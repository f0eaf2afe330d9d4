// Stand-in for nopCommerce: Nop.Services.Configuration.SettingService.

using System.ComponentModel;
using System.Reflection;
using Nop.Core.Configuration;
using Nop.Core.Domain.Configuration;
using Nop.Data;

namespace Nop.Services.Configuration;

/// <summary>
/// Setting manager: one Setting row ("{type}.{property}", value as text) per settings property
/// </summary>
public partial class SettingService : ISettingService
{
    #region Fields

    protected readonly IRepository<Setting> _settingRepository;

    #endregion

    #region Ctor

    public SettingService(IRepository<Setting> settingRepository)
    {
        _settingRepository = settingRepository;
    }

    #endregion

    #region Utilities

    /// <summary>
    /// Get the properties of a settings type that can be kept as text
    /// </summary>
    /// <param name="type">Settings type</param>
    /// <returns>Properties</returns>
    protected virtual IEnumerable<PropertyInfo> GetSettingProperties(Type type)
    {
        return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(property => property.CanRead && property.CanWrite)
            .Where(property => TypeDescriptor.GetConverter(property.PropertyType).CanConvertFrom(typeof(string))
                && TypeDescriptor.GetConverter(property.PropertyType).CanConvertTo(typeof(string)));
    }

    /// <summary>
    /// Get the setting key of a settings property
    /// </summary>
    /// <param name="type">Settings type</param>
    /// <param name="property">Property</param>
    /// <returns>Key</returns>
    protected virtual string GetSettingKey(Type type, PropertyInfo property)
    {
        return $"{type.Name}.{property.Name}".Trim().ToLowerInvariant();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Load settings
    /// </summary>
    /// <param name="type">Type</param>
    /// <param name="storeId">Store identifier for which settings should be loaded</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the settings</returns>
    public virtual async Task<ISettings> LoadSettingAsync(Type type, int storeId = 0)
    {
        var settings = Activator.CreateInstance(type);
        var prefix = $"{type.Name}.".ToLowerInvariant();
        var stored = await _settingRepository.GetAllAsync(query =>
            query.Where(setting => setting.Name.StartsWith(prefix, StringComparison.Ordinal) && (setting.StoreId == storeId || setting.StoreId == 0)));

        foreach (var property in GetSettingProperties(type))
        {
            var key = GetSettingKey(type, property);

            //the value of the store overrides the shared one
            var setting = stored.Where(setting => setting.Name == key)
                .OrderByDescending(setting => setting.StoreId)
                .FirstOrDefault();
            if (setting == null)
                continue;

            property.SetValue(settings, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(setting.Value));
        }

        return settings as ISettings;
    }

    /// <summary>
    /// Load settings
    /// </summary>
    /// <typeparam name="T">Type</typeparam>
    /// <param name="storeId">Store identifier for which settings should be loaded</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the settings</returns>
    public virtual async Task<T> LoadSettingAsync<T>(int storeId = 0) where T : ISettings, new()
    {
        return (T)await LoadSettingAsync(typeof(T), storeId);
    }

    /// <summary>
    /// Save settings object
    /// </summary>
    /// <typeparam name="T">Entity type</typeparam>
    /// <param name="settings">Setting instance</param>
    /// <param name="storeId">Store identifier</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task SaveSettingAsync<T>(T settings, int storeId = 0) where T : ISettings, new()
    {
        foreach (var property in GetSettingProperties(typeof(T)))
        {
            var key = GetSettingKey(typeof(T), property);
            var value = TypeDescriptor.GetConverter(property.PropertyType).ConvertToInvariantString(property.GetValue(settings));

            var setting = await _settingRepository.Table.FirstOrDefaultAsync(setting => setting.Name == key && setting.StoreId == storeId);
            if (setting != null)
            {
                setting.Value = value;
                await _settingRepository.UpdateAsync(setting);
            }
            else
                await _settingRepository.InsertAsync(new Setting { Name = key, Value = value, StoreId = storeId });
        }
    }

    /// <summary>
    /// Delete all settings
    /// </summary>
    /// <typeparam name="T">Type</typeparam>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task DeleteSettingAsync<T>() where T : ISettings, new()
    {
        var keys = GetSettingProperties(typeof(T)).Select(property => GetSettingKey(typeof(T), property)).ToList();

        await _settingRepository.DeleteAsync(setting => keys.Contains(setting.Name));
    }

    #endregion
}
