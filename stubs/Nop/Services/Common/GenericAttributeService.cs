// Stand-in for nopCommerce: Nop.Services.Common.GenericAttributeService.

using System.ComponentModel;
using Nop.Core;
using Nop.Core.Domain.Common;
using Nop.Data;

namespace Nop.Services.Common;

/// <summary>
/// Generic attribute service: key/value pairs per entity (identifier and key group)
/// </summary>
public partial class GenericAttributeService : IGenericAttributeService
{
    #region Fields

    protected readonly IRepository<GenericAttribute> _genericAttributeRepository;

    #endregion

    #region Ctor

    public GenericAttributeService(IRepository<GenericAttribute> genericAttributeRepository)
    {
        _genericAttributeRepository = genericAttributeRepository;
    }

    #endregion

    #region Utilities

    /// <summary>
    /// Get the stored attribute of an entity
    /// </summary>
    /// <param name="entity">Entity</param>
    /// <param name="key">Key</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the attribute, or null</returns>
    protected virtual async Task<GenericAttribute> GetStoredAttributeAsync(BaseEntity entity, string key)
    {
        ArgumentNullException.ThrowIfNull(entity);

        var keyGroup = entity.GetType().Name;

        return await _genericAttributeRepository.Table
            .FirstOrDefaultAsync(attribute => attribute.EntityId == entity.Id
                && attribute.KeyGroup == keyGroup
                && attribute.StoreId == 0
                && string.Equals(attribute.Key, key, StringComparison.InvariantCultureIgnoreCase));
    }

    #endregion

    #region Methods

    /// <summary>
    /// Save attribute value
    /// </summary>
    /// <typeparam name="TPropType">Property type</typeparam>
    /// <param name="entity">Entity</param>
    /// <param name="key">Key</param>
    /// <param name="value">Value</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task SaveAttributeAsync<TPropType>(BaseEntity entity, string key, TPropType value)
    {
        var attribute = await GetStoredAttributeAsync(entity, key);
        var valueStr = TypeDescriptor.GetConverter(typeof(TPropType)).ConvertToInvariantString(value);

        if (attribute != null)
        {
            if (string.IsNullOrWhiteSpace(valueStr))
            {
                //delete
                await _genericAttributeRepository.DeleteAsync(attribute);
                return;
            }

            //update
            attribute.Value = valueStr;
            attribute.CreatedOrUpdatedDateUTC = DateTime.UtcNow;
            await _genericAttributeRepository.UpdateAsync(attribute);
            return;
        }

        if (string.IsNullOrWhiteSpace(valueStr))
            return;

        //insert
        await _genericAttributeRepository.InsertAsync(new GenericAttribute
        {
            EntityId = entity.Id,
            Key = key,
            KeyGroup = entity.GetType().Name,
            Value = valueStr,
            StoreId = 0,
            CreatedOrUpdatedDateUTC = DateTime.UtcNow
        });
    }

    /// <summary>
    /// Get an attribute of an entity
    /// </summary>
    /// <typeparam name="TPropType">Property type</typeparam>
    /// <param name="entity">Entity</param>
    /// <param name="key">Key</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the attribute value, or the default of the type when there is none</returns>
    public virtual async Task<TPropType> GetAttributeAsync<TPropType>(BaseEntity entity, string key)
    {
        var attribute = await GetStoredAttributeAsync(entity, key);

        if (string.IsNullOrEmpty(attribute?.Value))
            return default;

        return (TPropType)TypeDescriptor.GetConverter(typeof(TPropType)).ConvertFromInvariantString(attribute.Value);
    }

    #endregion
}
