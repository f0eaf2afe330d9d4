// Stand-in for nopCommerce: Nop.Core.Domain.Customers.CustomerSettings.

using Nop.Core.Configuration;

namespace Nop.Core.Domain.Customers;

/// <summary>
/// Customer settings
/// </summary>
public partial class CustomerSettings : ISettings
{
    /// <summary>
    /// Gets or sets a default password format for customers
    /// </summary>
    public PasswordFormat DefaultPasswordFormat { get; set; }

    /// <summary>
    /// Gets or sets a customer password format (SHA1, MD5) when passwords are hashed
    /// </summary>
    public string HashedPasswordFormat { get; set; }
}
