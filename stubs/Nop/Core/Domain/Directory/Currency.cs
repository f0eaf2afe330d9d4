// Stand-in for nopCommerce: Nop.Core.Domain.Directory.Currency.

namespace Nop.Core.Domain.Directory;

/// <summary>
/// Represents a currency
/// </summary>
public partial class Currency : BaseEntity
{
    /// <summary>
    /// Gets or sets the name
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the currency code
    /// </summary>
    public string CurrencyCode { get; set; }

    /// <summary>
    /// Gets or sets the rate
    /// </summary>
    public decimal Rate { get; set; }
}
