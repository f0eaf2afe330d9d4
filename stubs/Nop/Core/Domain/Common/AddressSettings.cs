// Stand-in for nopCommerce: Nop.Core.Domain.Common.AddressSettings.

using Nop.Core.Configuration;

namespace Nop.Core.Domain.Common;

/// <summary>
/// Address settings
/// </summary>
public partial class AddressSettings : ISettings
{
    /// <summary>
    /// Gets or sets a value indicating whether 'Street address 2' is enabled
    /// </summary>
    public bool StreetAddress2Enabled { get; set; }
}
