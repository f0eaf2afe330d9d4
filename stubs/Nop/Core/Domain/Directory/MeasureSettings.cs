// Stand-in for nopCommerce: Nop.Core.Domain.Directory.MeasureSettings.

using Nop.Core.Configuration;

namespace Nop.Core.Domain.Directory;

/// <summary>
/// Measure settings
/// </summary>
public partial class MeasureSettings : ISettings
{
    /// <summary>
    /// Gets or sets the base weight identifier
    /// </summary>
    public int BaseWeightId { get; set; }
}
