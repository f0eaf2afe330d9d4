// Stand-in for nopCommerce: Nop.Core.Domain.Customers.CustomerRole.

namespace Nop.Core.Domain.Customers;

/// <summary>
/// Represents a customer role
/// </summary>
public partial class CustomerRole : BaseEntity
{
    /// <summary>
    /// Gets or sets the customer role name
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the customer role is active
    /// </summary>
    public bool Active { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the customer role is system
    /// </summary>
    public bool IsSystemRole { get; set; }

    /// <summary>
    /// Gets or sets the customer role system name
    /// </summary>
    public string SystemName { get; set; }
}
