// Stand-in for nopCommerce: Nop.Services.Security.IPermissionService.

namespace Nop.Services.Security;

/// <summary>
/// Permission service interface
/// </summary>
public partial interface IPermissionService
{
    /// <summary>
    /// Authorize permission for the current customer
    /// </summary>
    /// <param name="permissionSystemName">Permission record system name</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains true - authorized; otherwise, false</returns>
    Task<bool> AuthorizeAsync(string permissionSystemName);

    /// <summary>
    /// Grant permissions to a customer role
    /// </summary>
    /// <param name="roleId">Customer role identifier</param>
    /// <param name="permissions">Permission system names</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    Task InsertPermissionMappingAsync(int roleId, params string[] permissions);
}
