// Stand-in for nopCommerce: Nop.Services.Customers.ICustomerService.

using Nop.Core.Domain.Customers;

namespace Nop.Services.Customers;

/// <summary>
/// Customer service interface
/// </summary>
public partial interface ICustomerService
{
    #region Customers

    /// <summary>
    /// Get customer by email
    /// </summary>
    /// <param name="email">Email</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the customer</returns>
    Task<Customer> GetCustomerByEmailAsync(string email);

    /// <summary>
    /// Gets a customer by GUID
    /// </summary>
    /// <param name="customerGuid">Customer GUID</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the customer</returns>
    Task<Customer> GetCustomerByGuidAsync(Guid customerGuid);

    /// <summary>
    /// Insert a guest customer
    /// </summary>
    /// <returns>A task that represents the asynchronous operation; the task result contains the customer</returns>
    Task<Customer> InsertGuestCustomerAsync();

    /// <summary>
    /// Insert a customer
    /// </summary>
    /// <param name="customer">Customer</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    Task InsertCustomerAsync(Customer customer);

    /// <summary>
    /// Updates the customer
    /// </summary>
    /// <param name="customer">Customer</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    Task UpdateCustomerAsync(Customer customer);

    #endregion

    #region Customer roles

    /// <summary>
    /// Add a customer-customer role mapping
    /// </summary>
    /// <param name="roleMapping">Customer-customer role mapping</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    Task AddCustomerRoleMappingAsync(CustomerCustomerRoleMapping roleMapping);

    /// <summary>
    /// Remove a customer-customer role mapping
    /// </summary>
    /// <param name="customer">Customer</param>
    /// <param name="role">Customer role</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    Task RemoveCustomerRoleMappingAsync(Customer customer, CustomerRole role);

    /// <summary>
    /// Gets a customer role
    /// </summary>
    /// <param name="systemName">Customer role system name</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the customer role</returns>
    Task<CustomerRole> GetCustomerRoleBySystemNameAsync(string systemName);

    /// <summary>
    /// Get customer roles
    /// </summary>
    /// <param name="customer">Customer</param>
    /// <param name="showHidden">A value indicating whether to load hidden records</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the customer roles</returns>
    Task<IList<CustomerRole>> GetCustomerRolesAsync(Customer customer, bool showHidden = false);

    /// <summary>
    /// Inserts a customer role
    /// </summary>
    /// <param name="customerRole">Customer role</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    Task InsertCustomerRoleAsync(CustomerRole customerRole);

    /// <summary>
    /// Gets a value indicating whether customer is in a certain customer role
    /// </summary>
    /// <param name="customer">Customer</param>
    /// <param name="customerRoleSystemName">Customer role system name</param>
    /// <param name="onlyActiveCustomerRoles">A value indicating whether we should look only in active customer roles</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the result</returns>
    Task<bool> IsInCustomerRoleAsync(Customer customer, string customerRoleSystemName, bool onlyActiveCustomerRoles = true);

    #endregion

    #region Customer passwords

    /// <summary>
    /// Insert a customer password
    /// </summary>
    /// <param name="customerPassword">Customer password</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    Task InsertCustomerPasswordAsync(CustomerPassword customerPassword);

    #endregion
}
