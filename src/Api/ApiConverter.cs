/*
 * Converts marketplace dates and quantity text to and from .NET types, always using the invariant
 * culture. Dates arrive either as epoch milliseconds, in a numeric token or a digit-only string,
 * or as date text. Input that cannot be read yields null instead of throwing.
 */
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace MelveVo.Plugin.Marketplace.Walmart.Api;

public static class ApiConverter
{
    public static DateTime? ParseDate(this JToken value)
    {
        if (value == null || value.Type == JTokenType.Null)
            return null;

        // Numeric tokens are read as epoch milliseconds, and a Float loses its fraction in the
        // long cast inside FromEpochMilliseconds.
        if (value.Type == JTokenType.Integer || value.Type == JTokenType.Float)
            return FromEpochMilliseconds(value.Value<decimal>());

        // A date token is read back from its ISO text, which keeps its offset.
        return ParseDate(value.Type == JTokenType.Date ? value.ToString(Newtonsoft.Json.Formatting.None).Trim('"') : value.ToString());
    }

    public static DateTime? ParseDate(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return null;

        value = value.Trim();

        if (value.All(char.IsDigit))
        {
            if (!decimal.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out decimal millis))
                return null;

            return FromEpochMilliseconds(millis);
        }

        // AssumeUniversal makes date text without an offset count as UTC rather than local time.
        if (!DateTimeOffset.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out DateTimeOffset dto))
            return null;

        return dto.UtcDateTime;
    }

    public static DateTime? FromEpochMilliseconds(decimal milliseconds)
    {
        try
        {
            // Values beyond long range throw OverflowException and values beyond the
            // DateTimeOffset range throw ArgumentOutOfRangeException, and both are caught below
            // and give null.
            return DateTimeOffset.FromUnixTimeMilliseconds((long)milliseconds).UtcDateTime;
        }
        catch (ArgumentOutOfRangeException)
        {
            return null;
        }
        catch (OverflowException)
        {
            return null;
        }
    }

    public static long ToEpochMilliseconds(DateTime value)
    {
        // SpecifyKind relabels the value without shifting the clock, so a Local time is sent as if
        // it were already UTC.
        return new DateTimeOffset(DateTime.SpecifyKind(value, DateTimeKind.Utc)).ToUnixTimeMilliseconds();
    }

    public static int ParseQuantity(string value)
    {
        if (!decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal quantity))
            return 0;

        // Null or unreadable text gives 0, and Math.Round rounds halves to even, so "2.5" gives 2
        // and "3.5" gives 4.
        return (int)Math.Round(quantity);
    }

    public static string FormatQuantity(this int value)
    {
        return value.ToString(CultureInfo.InvariantCulture);
    }
}
