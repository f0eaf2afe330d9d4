// Stand-in for nopCommerce: the member of Nop.Core.IWorkContext that sets the current customer.

using Nop.Core.Domain.Customers;

namespace Nop.Core;

/// <summary>
/// Represents work context
/// </summary>
public partial interface IWorkContext
{
    /// <summary>
    /// Sets the current customer
    /// </summary>
    /// <param name="customer">Current customer</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    Task SetCurrentCustomerAsync(Customer customer = null);
}
