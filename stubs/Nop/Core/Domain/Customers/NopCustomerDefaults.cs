// Stand-in for nopCommerce: Nop.Core.Domain.Customers.NopCustomerDefaults.

namespace Nop.Core.Domain.Customers;

/// <summary>
/// Represents default values related to customers data
/// </summary>
public static partial class NopCustomerDefaults
{
    /// <summary>
    /// Gets a system name of 'registered' customer role
    /// </summary>
    public static string RegisteredRoleName => "Registered";

    /// <summary>
    /// Gets a system name of 'guests' customer role
    /// </summary>
    public static string GuestsRoleName => "Guests";
}
