// Stand-in for nopCommerce: SystemWarningCreatedEvent, the event the admin system warnings page publishes.

namespace Nop.Web.Areas.Admin.Models.Common;

/// <summary>
/// Represents an event that occurs when the system warnings are prepared; consumers may add their warnings
/// </summary>
public partial class SystemWarningCreatedEvent
{
    #region Ctor

    public SystemWarningCreatedEvent()
    {
        SystemWarnings = new List<SystemWarningModel>();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the system warnings
    /// </summary>
    public IList<SystemWarningModel> SystemWarnings { get; }

    #endregion
}
