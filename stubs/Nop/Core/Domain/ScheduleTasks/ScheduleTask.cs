// Stand-in for nopCommerce: Nop.Core.Domain.ScheduleTasks.ScheduleTask.

namespace Nop.Core.Domain.ScheduleTasks;

/// <summary>
/// Schedule task
/// </summary>
public partial class ScheduleTask : BaseEntity
{
    /// <summary>
    /// Gets or sets the name
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the run period (in seconds)
    /// </summary>
    public int Seconds { get; set; }

    /// <summary>
    /// Gets or sets the type of appropriate IScheduleTask class
    /// </summary>
    public string Type { get; set; }

    /// <summary>
    /// Gets or sets the datetime when task was enabled last time
    /// </summary>
    public DateTime? LastEnabledUtc { get; set; }

    /// <summary>
    /// Gets or sets the value indicating whether a task is enabled
    /// </summary>
    public bool Enabled { get; set; }

    /// <summary>
    /// Gets or sets the value indicating whether a task should be stopped on some error
    /// </summary>
    public bool StopOnError { get; set; }
}
