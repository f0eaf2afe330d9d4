// Stand-in for nopCommerce: Nop.Services.Common.IAddressService.

using Nop.Core.Domain.Common;

namespace Nop.Services.Common;

/// <summary>
/// Address service interface
/// </summary>
public partial interface IAddressService
{
    /// <summary>
    /// Gets an address by address identifier
    /// </summary>
    /// <param name="addressId">Address identifier</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the address</returns>
    Task<Address> GetAddressByIdAsync(int addressId);

    /// <summary>
    /// Inserts an address
    /// </summary>
    /// <param name="address">Address</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    Task InsertAddressAsync(Address address);

    /// <summary>
    /// Updates the address
    /// </summary>
    /// <param name="address">Address</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    Task UpdateAddressAsync(Address address);
}
