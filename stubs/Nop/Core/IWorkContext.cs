// Stand-in for nopCommerce: Nop.Core.IWorkContext.

using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;

namespace Nop.Core;

/// <summary>
/// Represents work context
/// </summary>
public partial interface IWorkContext
{
    /// <summary>
    /// Gets the current customer
    /// </summary>
    /// <returns>A task that represents the asynchronous operation; the task result contains the current customer</returns>
    Task<Customer> GetCurrentCustomerAsync();

    /// <summary>
    /// Gets current user working language
    /// </summary>
    /// <returns>A task that represents the asynchronous operation; the task result contains the working language</returns>
    Task<Language> GetWorkingLanguageAsync();
}
