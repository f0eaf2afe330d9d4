// Stand-in for nopCommerce: Nop.Core.Domain.Tax.TaxSettings.

using Nop.Core.Configuration;

namespace Nop.Core.Domain.Tax;

/// <summary>
/// Tax settings
/// </summary>
public partial class TaxSettings : ISettings
{
    /// <summary>
    /// Gets or sets a tax display type
    /// </summary>
    public TaxDisplayType TaxDisplayType { get; set; }
}
