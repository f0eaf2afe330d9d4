// Stand-in for nopCommerce: Nop.Services.ScheduleTasks.IScheduleTaskRunner.

using Nop.Core.Domain.ScheduleTasks;

namespace Nop.Services.ScheduleTasks;

/// <summary>
/// Schedule task runner interface
/// </summary>
public partial interface IScheduleTaskRunner
{
    /// <summary>
    /// Executes the task
    /// </summary>
    /// <param name="scheduleTask">Schedule task</param>
    /// <param name="forceRun">Force run</param>
    /// <param name="throwException">A value indicating whether exception should be thrown if some error happens</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    Task ExecuteAsync(ScheduleTask scheduleTask, bool forceRun = false, bool throwException = false);
}
