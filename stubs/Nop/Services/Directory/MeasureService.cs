// Stand-in for nopCommerce: Nop.Services.Directory.MeasureService.

using Nop.Core;
using Nop.Core.Domain.Directory;
using Nop.Data;

namespace Nop.Services.Directory;

/// <summary>
/// Measure dimension service: weights converted by their ratios to the base weight
/// </summary>
public partial class MeasureService : IMeasureService
{
    #region Fields

    protected readonly IRepository<MeasureWeight> _measureWeightRepository;
    protected readonly MeasureSettings _measureSettings;

    #endregion

    #region Ctor

    public MeasureService(IRepository<MeasureWeight> measureWeightRepository,
        MeasureSettings measureSettings)
    {
        _measureWeightRepository = measureWeightRepository;
        _measureSettings = measureSettings;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gets a measure weight by system keyword
    /// </summary>
    /// <param name="systemKeyword">The system keyword</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the measure weight</returns>
    public virtual async Task<MeasureWeight> GetMeasureWeightBySystemKeywordAsync(string systemKeyword)
    {
        if (string.IsNullOrEmpty(systemKeyword))
            return null;

        return await _measureWeightRepository.Table
            .FirstOrDefaultAsync(weight => string.Equals(weight.SystemKeyword, systemKeyword, StringComparison.InvariantCultureIgnoreCase));
    }

    /// <summary>
    /// Converts from primary weight
    /// </summary>
    /// <param name="value">Value to convert</param>
    /// <param name="targetMeasureWeight">Target weight</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the converted value</returns>
    public virtual async Task<decimal> ConvertFromPrimaryMeasureWeightAsync(decimal value, MeasureWeight targetMeasureWeight)
    {
        ArgumentNullException.ThrowIfNull(targetMeasureWeight);

        var baseWeightIn = await _measureWeightRepository.GetByIdAsync(_measureSettings.BaseWeightId);
        if (value == decimal.Zero || targetMeasureWeight.Id == baseWeightIn?.Id)
            return value;

        var exchangeRatio = targetMeasureWeight.Ratio;
        if (exchangeRatio == decimal.Zero)
            throw new NopException($"Exchange ratio not set for weight [{targetMeasureWeight.Name}]");

        return value * exchangeRatio;
    }

    #endregion
}
