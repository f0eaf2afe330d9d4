// Stand-in for nopCommerce: Nop.Services.Stores.StoreMappingService.

using Nop.Core;
using Nop.Core.Domain.Stores;
using Nop.Data;

namespace Nop.Services.Stores;

/// <summary>
/// Store mapping service
/// </summary>
public partial class StoreMappingService : IStoreMappingService
{
    #region Fields

    protected readonly IRepository<StoreMapping> _storeMappingRepository;

    #endregion

    #region Ctor

    public StoreMappingService(IRepository<StoreMapping> storeMappingRepository)
    {
        _storeMappingRepository = storeMappingRepository;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Authorize whether entity could be accessed in a store (mapped to this store)
    /// </summary>
    /// <typeparam name="TEntity">Type of entity that supports store mapping</typeparam>
    /// <param name="entity">Entity</param>
    /// <param name="storeId">Store identifier</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains true - authorized; otherwise, false</returns>
    public virtual async Task<bool> AuthorizeAsync<TEntity>(TEntity entity, int storeId) where TEntity : BaseEntity, IStoreMappingSupported
    {
        if (entity == null)
            return false;

        //return true if no store specified/found
        if (storeId == 0)
            return true;

        if (!entity.LimitedToStores)
            return true;

        var entityName = entity.GetType().Name;

        return await _storeMappingRepository.Table
            .AnyAsync(mapping => mapping.EntityId == entity.Id && mapping.EntityName == entityName && mapping.StoreId == storeId);
    }

    #endregion
}
