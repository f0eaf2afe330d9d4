// Stand-in for nopCommerce: entity members that only the stand-in's services use.

namespace Nop.Core.Domain.ScheduleTasks;

/// <summary>
/// Represents a schedule task: the run times that the task runner records
/// </summary>
public partial class ScheduleTask
{
    /// <summary>
    /// Gets or sets the datetime when it was started last time
    /// </summary>
    public DateTime? LastStartUtc { get; set; }

    /// <summary>
    /// Gets or sets the datetime when it was finished last time (no matter failed or success)
    /// </summary>
    public DateTime? LastEndUtc { get; set; }

    /// <summary>
    /// Gets or sets the datetime when it was successfully finished last time
    /// </summary>
    public DateTime? LastSuccessUtc { get; set; }
}
