// Stand-in for nopCommerce: Nop.Core.Domain.Directory.Country.

namespace Nop.Core.Domain.Directory;

/// <summary>
/// Represents a country
/// </summary>
public partial class Country : BaseEntity
{
    /// <summary>
    /// Gets or sets the name
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the two letter ISO code
    /// </summary>
    public string TwoLetterIsoCode { get; set; }

    /// <summary>
    /// Gets or sets the three letter ISO code
    /// </summary>
    public string ThreeLetterIsoCode { get; set; }
}
