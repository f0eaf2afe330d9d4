// Stand-in for nopCommerce: Nop.Services.Stores.IStoreService.

using Nop.Core.Domain.Stores;

namespace Nop.Services.Stores;

/// <summary>
/// Store service interface
/// </summary>
public partial interface IStoreService
{
    /// <summary>
    /// Gets a store
    /// </summary>
    /// <param name="storeId">Store identifier</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the store</returns>
    Task<Store> GetStoreByIdAsync(int storeId);
}
