namespace Common;

using Common.Repositories.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Nodes;

/// <summary>
/// Global extension for Camera class
/// </summary>
public static class GlobalExtensions
{
    /// <summary>
    /// Validates whether the camera should be streaming or not according to StartTime, EndTime and Holidays
    /// </summary>
    /// <param name="cam">Camera object</param>
    /// <returns>boolean indicating whether the camera should be streaming</returns>
    public static bool ValidTime(this Camera cam, bool ServerExecution = true)
    {
        bool valid = cam.Enabled;

        // A client run asks the server for time, blocking on the result, so holidays and hours
        // follow server time rather than the local clock.
        var now = ServerExecution ? DateTime.Now : Utility.ServerTime().Result;
        // Entries are lowercased and trimmed, so "Sunday , 25-12-2024" matches both a weekday name
        // and a dd-MM-yyyy date.
        var holidays = (cam.Holidays ?? "").Split(',').Select(m => m.ToLower().Trim()).Where(m => m != "").ToList();
        // A midnight start or end counts as unset, so a camera scheduled 00:00 to 06:00 never
        // passes the schedule check.
        var hasValidStartTime = cam.StartTime is not null && cam.StartTime != TimeOnly.Parse("00:00:00") && cam.EndTime is not null && cam.EndTime != TimeOnly.Parse("00:00:00");
        valid &= hasValidStartTime;
        var today = now.DayOfWeek.ToString().ToLower().Trim();
        if (holidays.Contains(today))
        {
            valid = false;
        }
        else if (holidays.Contains(now.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture)))
        {
            valid = false;
        }
        else
        {
            // The bounds are inclusive: with 09:00 to 18:00, exactly 18:00 still counts as valid.
            if (hasValidStartTime && TimeOnly.FromDateTime(now) < cam.StartTime)
            {
                valid = false;
            }
            else if (TimeOnly.FromDateTime(now) > cam.EndTime)
            {
                valid = false;
            }
        }
        // ForceStart overrides everything, including disabled cameras and holidays.
        valid = valid || cam.ForceStart.GetValueOrDefault();
        return valid;
    }

    /// <summary>
    /// Whether the camera is configured with a static ip address
    /// </summary>
    public static bool IsStaticIpBased(this Camera @this) => @this.StaticIp.GetValueOrDefault();

    /// <summary>
    /// Get the time at which a recording was made, picking from the recorded file name (yyyy-MM-dd-HHmmss)
    /// </summary>
    public static DateTime ParseFilenameTimeStamp(this FileInfo @this)
    {
        return Path.GetFileNameWithoutExtension(@this.Name).ParseAsDateTime("yyyy-MM-dd-HHmmss");
    }

    /// <summary>
    /// Get the time at which a recording was made, picking from the recorded file directory name (yyyy-MM-dd)
    /// </summary>
    public static DateTime ParseFilenameTimeStamp(this DirectoryInfo @this)
    {
        return @this.Name.ParseAsDateTime("yyyy-MM-dd");
    }

    public static DateTime IndiaNow(this DateTime @this) => LocalTime(@this);

    /// <summary>
    /// Input is first converted to UTC, so a Local or Unspecified kind is treated as machine local
    /// time before shifting zones.
    /// </summary>
    public static DateTime LocalTime(this DateTime @this, String tz = "India Standard Time")
    {
        var timeZone = TimeZoneInfo.FindSystemTimeZoneById(tz);
        return TimeZoneInfo.ConvertTimeFromUtc(@this.ToUniversalTime(), timeZone);
    }

    public static bool IsNotNullOrEmpty(this string @this) => !string.IsNullOrEmpty(@this);

    public static bool DoesntStartsWith(this string @this, string prefix) => !@this.StartsWith(prefix);

    /// <summary>
    /// Exact parse of a folder or file name in the given format, invariant culture.
    /// </summary>
    public static DateTime ParseAsDateTime(this string @this, string format) => DateTime.ParseExact(@this, format, CultureInfo.InvariantCulture);
}
