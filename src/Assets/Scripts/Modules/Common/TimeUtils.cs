/*
 * Formats a count of seconds as clock-style or labelled text; every formatter first clamps
 * negative input to zero.
 */
using System;
using System.Collections.Generic;

/// Time spans as text, and dates.
public static class TimeUtils
{
    /// <summary>
    /// 82800 seconds.
    /// </summary>
    public const int SECONDS_IN_23_HOURS = 23 * 60 * 60;

    public static DateTime GetFirstDayOfYear(DateTime date)
    {
        return new DateTime(date.Year, 1, 1);
    }

    /// "1:02:03", or "2:03" under an hour.
    public static string ConvertToHMS(int seconds)
    {
        TimeSpan t = TimeSpan.FromSeconds(Math.Max(0, seconds));
        // Total hours are truncated, not wrapped at 24, so 90000 seconds gives "25:00:00".
        // Likewise 3723 gives "1:02:03" and 123 gives "2:03".
        int hours = (int)t.TotalHours;
        return hours > 0 ? string.Format("{0}:{1:00}:{2:00}", hours, t.Minutes, t.Seconds) : string.Format("{0}:{1:00}", t.Minutes, t.Seconds);
    }

    /// "01:02:03".
    public static string ConvertToHMSWithZeros(int seconds)
    {
        TimeSpan t = TimeSpan.FromSeconds(Math.Max(0, seconds));
        return string.Format("{0:00}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds);
    }

    /// The two largest of days, hours, minutes and seconds, from the first that is not zero:
    /// "1:30" plain, "1m 30s" with short labels, "1 minute 30 seconds" with long ones.
    public static string ConvertToDHMSwLargestTwoElements(int seconds, bool withLabels = false, bool shortLabels = true)
    {
        TimeSpan t = TimeSpan.FromSeconds(Math.Max(0, seconds));
        int[] values = { t.Days, t.Hours, t.Minutes, t.Seconds };
        string[] shortNames = { "d", "h", "m", "s" };
        string[] longNames = { "day", "hour", "minute", "second" };
        int first = 0;
        // Stopping at index 3 means zero seconds yields "0", "0s" or "0 seconds" rather than an
        // empty string.
        while (first < 3 && values[first] == 0)
            first++;
        List<string> parts = new List<string>();
        // At most two units are taken, even when the second is zero. For example, 90061 seconds
        // gives "1:01", "1d 1h" or "1 day 1 hour", and 3600 gives "1:00" or "1h 0m".
        for (int i = first; i < Math.Min(first + 2, 4); i++)
        {
            if (!withLabels)
                parts.Add(i == first ? values[i].ToString() : values[i].ToString("00"));
            else if (shortLabels)
                parts.Add(values[i] + shortNames[i]);
            else
                parts.Add(values[i] + " " + longNames[i] + (values[i] == 1 ? "" : "s"));
        }
        return string.Join(withLabels ? " " : ":", parts);
    }
}
