// Stand-in for nopCommerce: Nop.Core.Domain.Directory.CurrencySettings.

using Nop.Core.Configuration;

namespace Nop.Core.Domain.Directory;

/// <summary>
/// Currency settings
/// </summary>
public partial class CurrencySettings : ISettings
{
    /// <summary>
    /// Gets or sets a primary store currency identifier
    /// </summary>
    public int PrimaryStoreCurrencyId { get; set; }
}
