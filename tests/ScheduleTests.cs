using Common;
using Common.Repositories.Models;
using Flurl.Http.Testing;

namespace Tests;

public class ScheduleTests : IDisposable
{
    readonly HttpTest http = new HttpTest();

    public ScheduleTests() => Utility.ExecutionClient = ExecutionClientInterface.API;

    public void Dispose()
    {
        Utility.ExecutionClient = default;
        http.Dispose();
    }

    /// <summary>
    /// ValidTime on a client run takes the server's time; here the API reports a Wednesday,
    /// 25-12-2024, at the given time of day.
    /// </summary>
    bool ValidAt(string time, Camera cam)
    {
        http.RespondWithJson(new { datetime = "2024-12-25T" + time });
        return cam.ValidTime(false);
    }

    static Camera Cam(string start = "09:00", string end = "18:00", string holidays = null, bool enabled = true, bool? force = null) => new Camera
    {
        Enabled = enabled,
        StartTime = TimeOnly.Parse(start),
        EndTime = TimeOnly.Parse(end),
        Holidays = holidays,
        ForceStart = force
    };

    [Fact]
    public void HoursBoundsAreInclusive()
    {
        Assert.True(ValidAt("12:00:00", Cam()));
        Assert.True(ValidAt("09:00:00", Cam()));
        Assert.True(ValidAt("18:00:00", Cam()));
        Assert.False(ValidAt("08:59:59", Cam()));
        Assert.False(ValidAt("18:00:01", Cam()));
    }

    [Fact]
    public void HolidaysMidnightAndDisabledStopTheCamera()
    {
        Assert.False(ValidAt("12:00:00", Cam(holidays: "Monday, WEDNESDAY ")));
        Assert.False(ValidAt("12:00:00", Cam(holidays: " 25-12-2024 ,01-01-2025")));
        Assert.True(ValidAt("12:00:00", Cam(holidays: "monday,24-12-2024")));
        Assert.False(ValidAt("12:00:00", Cam(start: "00:00")));
        Assert.False(ValidAt("12:00:00", Cam(end: "00:00")));
        Assert.False(ValidAt("12:00:00", Cam(enabled: false)));
    }

    [Fact]
    public void ForceStartOverridesEverything()
    {
        Assert.True(ValidAt("23:00:00", Cam(start: "00:00", holidays: "wednesday", enabled: false, force: true)));
    }
}
