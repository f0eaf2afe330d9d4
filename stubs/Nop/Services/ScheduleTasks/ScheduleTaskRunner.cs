// Stand-in for nopCommerce: Nop.Services.ScheduleTasks.ScheduleTaskRunner.

using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Domain.ScheduleTasks;
using Nop.Services.Logging;

namespace Nop.Services.ScheduleTasks;

/// <summary>
/// Schedule task runner: resolves the task class named by the type string and runs it
/// </summary>
public partial class ScheduleTaskRunner : IScheduleTaskRunner
{
    #region Fields

    protected readonly ILogger _logger;
    protected readonly IScheduleTaskService _scheduleTaskService;
    protected readonly IServiceProvider _serviceProvider;

    #endregion

    #region Ctor

    public ScheduleTaskRunner(ILogger logger,
        IScheduleTaskService scheduleTaskService,
        IServiceProvider serviceProvider)
    {
        _logger = logger;
        _scheduleTaskService = scheduleTaskService;
        _serviceProvider = serviceProvider;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Executes the task
    /// </summary>
    /// <param name="scheduleTask">Schedule task</param>
    /// <param name="forceRun">Force run</param>
    /// <param name="throwException">A value indicating whether exception should be thrown if some error happens</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task ExecuteAsync(ScheduleTask scheduleTask, bool forceRun = false, bool throwException = false)
    {
        ArgumentNullException.ThrowIfNull(scheduleTask);

        if (!scheduleTask.Enabled && !forceRun)
            return;

        var type = Type.GetType(scheduleTask.Type)
            ?? throw new InvalidOperationException($"Schedule task ({scheduleTask.Type}) cannot by instantiated");

        if ((_serviceProvider.GetService(type) ?? ActivatorUtilities.CreateInstance(_serviceProvider, type)) is not IScheduleTask task)
            return;

        scheduleTask.LastStartUtc = DateTime.UtcNow;
        await _scheduleTaskService.UpdateTaskAsync(scheduleTask);

        try
        {
            await task.ExecuteAsync();
            scheduleTask.LastEndUtc = scheduleTask.LastSuccessUtc = DateTime.UtcNow;
        }
        catch (Exception exc)
        {
            scheduleTask.Enabled = !scheduleTask.StopOnError;
            scheduleTask.LastEndUtc = DateTime.UtcNow;

            await _logger.ErrorAsync($"Error while running the '{scheduleTask.Name}' schedule task. {exc.Message}", exc);

            if (throwException)
                throw;
        }
        finally
        {
            await _scheduleTaskService.UpdateTaskAsync(scheduleTask);
        }
    }

    #endregion
}
