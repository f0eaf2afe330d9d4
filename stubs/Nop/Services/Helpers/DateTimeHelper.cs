// Stand-in for nopCommerce: Nop.Services.Helpers.DateTimeHelper.

namespace Nop.Services.Helpers;

/// <summary>
/// Represents a datetime helper; the time zone of the store (and its users) is the time zone of the host
/// </summary>
public partial class DateTimeHelper : IDateTimeHelper
{
    #region Methods

    /// <summary>
    /// Converts the date and time to current user date and time
    /// </summary>
    /// <param name="dt">The date and time to convert</param>
    /// <param name="sourceDateTimeKind">The source datetimekind</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains a DateTime value that represents time that corresponds to the dateTime parameter in customer time zone</returns>
    public virtual Task<DateTime> ConvertToUserTimeAsync(DateTime dt, DateTimeKind sourceDateTimeKind)
    {
        dt = DateTime.SpecifyKind(dt, sourceDateTimeKind);
        if (sourceDateTimeKind == DateTimeKind.Local && TimeZoneInfo.Local.IsInvalidTime(dt))
            return Task.FromResult(dt);

        return Task.FromResult(TimeZoneInfo.ConvertTime(dt, TimeZoneInfo.Local));
    }

    #endregion
}
