using Nop.Core;
using Nop.Services.ScheduleTasks;

namespace MelveVo.Plugin.Marketplace.Walmart.Services.SynchronizationTasks;

/// <summary>
/// Represents a schedule task that sends the tracking of shipped orders to Walmart
/// </summary>
public class SendTrackingService : IScheduleTask
{
    #region Fields

    protected readonly WalmartManager _walmartManager;

    #endregion

    #region Ctor

    public SendTrackingService(WalmartManager walmartManager)
    {
        _walmartManager = walmartManager;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Executes the task; the errors of the run are thrown, so the host records them
    /// </summary>
    /// <returns>A task that represents the asynchronous operation</returns>
    public async Task ExecuteAsync()
    {
        var result = await _walmartManager.SendTrackingAsync();

        if (result.Errors.Any())
            throw new NopException(string.Join(Environment.NewLine, result.Errors));
    }

    #endregion
}
