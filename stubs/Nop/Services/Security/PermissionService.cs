// Stand-in for nopCommerce: Nop.Services.Security.PermissionService.

using Nop.Core;
using Nop.Core.Domain.Security;
using Nop.Data;
using Nop.Services.Customers;

namespace Nop.Services.Security;

/// <summary>
/// Permission service: a customer is authorized when one of their active roles was granted the permission
/// </summary>
public partial class PermissionService : IPermissionService
{
    #region Fields

    protected readonly ICustomerService _customerService;
    protected readonly IRepository<PermissionRecord> _permissionRecordRepository;
    protected readonly IRepository<PermissionRecordCustomerRoleMapping> _permissionRecordCustomerRoleMappingRepository;
    protected readonly IWorkContext _workContext;

    #endregion

    #region Ctor

    public PermissionService(ICustomerService customerService,
        IRepository<PermissionRecord> permissionRecordRepository,
        IRepository<PermissionRecordCustomerRoleMapping> permissionRecordCustomerRoleMappingRepository,
        IWorkContext workContext)
    {
        _customerService = customerService;
        _permissionRecordRepository = permissionRecordRepository;
        _permissionRecordCustomerRoleMappingRepository = permissionRecordCustomerRoleMappingRepository;
        _workContext = workContext;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Authorize permission for the current customer
    /// </summary>
    /// <param name="permissionSystemName">Permission record system name</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains true - authorized; otherwise, false</returns>
    public virtual async Task<bool> AuthorizeAsync(string permissionSystemName)
    {
        if (string.IsNullOrEmpty(permissionSystemName))
            return false;

        var customer = await _workContext.GetCurrentCustomerAsync();
        if (customer == null)
            return false;

        var permission = await _permissionRecordRepository.Table
            .FirstOrDefaultAsync(record => string.Equals(record.SystemName, permissionSystemName, StringComparison.InvariantCultureIgnoreCase));
        if (permission == null)
            return false;

        var roleIds = (await _customerService.GetCustomerRolesAsync(customer)).Select(role => role.Id).ToList();

        return await _permissionRecordCustomerRoleMappingRepository.Table
            .AnyAsync(mapping => mapping.PermissionRecordId == permission.Id && roleIds.Contains(mapping.CustomerRoleId));
    }

    /// <summary>
    /// Grant permissions to a customer role
    /// </summary>
    /// <param name="roleId">Customer role identifier</param>
    /// <param name="permissions">Permission system names</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task InsertPermissionMappingAsync(int roleId, params string[] permissions)
    {
        foreach (var systemName in permissions)
        {
            var permission = await _permissionRecordRepository.Table
                .FirstOrDefaultAsync(record => string.Equals(record.SystemName, systemName, StringComparison.InvariantCultureIgnoreCase));
            if (permission == null)
            {
                permission = new PermissionRecord { SystemName = systemName };
                await _permissionRecordRepository.InsertAsync(permission);
            }

            if (await _permissionRecordCustomerRoleMappingRepository.Table
                .AnyAsync(mapping => mapping.PermissionRecordId == permission.Id && mapping.CustomerRoleId == roleId))
                continue;

            await _permissionRecordCustomerRoleMappingRepository.InsertAsync(new PermissionRecordCustomerRoleMapping
            {
                PermissionRecordId = permission.Id,
                CustomerRoleId = roleId
            });
        }
    }

    #endregion
}
