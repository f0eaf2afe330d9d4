using Nop.Core;
using Nop.Services.ScheduleTasks;

namespace MelveVo.Plugin.Marketplace.Walmart.Services.SynchronizationTasks;

/// <summary>
/// Represents a schedule task that imports the released Walmart orders and removes old log records and buyer data
/// </summary>
public class TaskManager : IScheduleTask
{
    #region Fields

    protected readonly WalmartManager _walmartManager;

    #endregion

    #region Ctor

    public TaskManager(WalmartManager walmartManager)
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
        var result = await _walmartManager.ImportOrdersAsync();
        await _walmartManager.DeleteOldLogRecordsAsync();
        await _walmartManager.DeletePersonalDataAsync();

        if (result.Errors.Any())
            throw new NopException(string.Join(Environment.NewLine, result.Errors));
    }

    #endregion
}
