// Stand-in for nopCommerce: Nop.Services.Directory.IMeasureService.

using Nop.Core.Domain.Directory;

namespace Nop.Services.Directory;

/// <summary>
/// Measure dimension service interface
/// </summary>
public partial interface IMeasureService
{
    /// <summary>
    /// Gets a measure weight by system keyword
    /// </summary>
    /// <param name="systemKeyword">The system keyword</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the measure weight</returns>
    Task<MeasureWeight> GetMeasureWeightBySystemKeywordAsync(string systemKeyword);

    /// <summary>
    /// Converts from primary weight
    /// </summary>
    /// <param name="value">Value to convert</param>
    /// <param name="targetMeasureWeight">Target weight</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the converted value</returns>
    Task<decimal> ConvertFromPrimaryMeasureWeightAsync(decimal value, MeasureWeight targetMeasureWeight);
}
