// Stand-in for nopCommerce: Nop.Core.Domain.Security.PermissionRecord and PermissionRecordCustomerRoleMapping
// (the entities behind the permission service).

namespace Nop.Core.Domain.Security;

/// <summary>
/// Represents a permission record
/// </summary>
public partial class PermissionRecord : BaseEntity
{
    /// <summary>
    /// Gets or sets the permission system name
    /// </summary>
    public string SystemName { get; set; }
}

/// <summary>
/// Represents a permission record-customer role mapping class
/// </summary>
public partial class PermissionRecordCustomerRoleMapping : BaseEntity
{
    /// <summary>
    /// Gets or sets the permission record identifier
    /// </summary>
    public int PermissionRecordId { get; set; }

    /// <summary>
    /// Gets or sets the customer role identifier
    /// </summary>
    public int CustomerRoleId { get; set; }
}
