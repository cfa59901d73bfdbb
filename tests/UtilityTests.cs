using System.Net;
using System.Net.Sockets;
using Common;
using Common.Repositories.Models;
using Flurl.Http.Testing;

namespace Tests;

public class UtilityTests
{
    [Fact]
    public void HealthCheckOutcomes()
    {
        Assert.Equal(CamHealthResultType.Offline, Utility.ParseHealthCheck(false, true, true, 0, 10));
        Assert.Equal(CamHealthResultType.TimeOff, Utility.ParseHealthCheck(true, false, false, 99, 10));
        Assert.Equal(CamHealthResultType.Online, Utility.ParseHealthCheck(true, true, true, 99, 10));
        Assert.Equal(CamHealthResultType.PoorConnectivity, Utility.ParseHealthCheck(true, true, false, 10, 10));
        Assert.Equal(CamHealthResultType.Offline, Utility.ParseHealthCheck(true, true, false, 11, 10));
    }

    [Fact]
    public void IpAndPortComeFromTheRtspUrl()
    {
        Assert.Equal(("10.1.2.3", 8554), Utility.GetIPandPort(new Camera { RtspUrl = "rtsp://admin:p@ss@10.1.2.3:8554/live/ch1?x=1" }));
        Assert.Equal(("10.1.2.3", 554), Utility.GetIPandPort(new Camera { RtspUrl = "10.1.2.3:554\\stream" }));
        Assert.Equal(("255.255.255.254", 0), Utility.GetIPandPort(new Camera()));
    }

    [Fact]
    public void TelnetCheckConnectsOnlyToAnOpenPort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        Assert.True(Utility.CheckCamStatus($"rtsp://admin:code@127.0.0.1:{port}/"));
        listener.Stop();
        Assert.False(Utility.TelnetCheck("127.0.0.1", port));
    }

    [Fact]
    public async Task ServerTimeIsRemoteOnlyForApiClients()
    {
        using var http = new HttpTest();
        try
        {
            http.RespondWithJson(new { datetime = "2024-12-25T18:30:00+05:30" });
            Utility.ExecutionClient = ExecutionClientInterface.API;
            Assert.Equal(DateTime.Parse("2024-12-25T18:30:00+05:30"), await Utility.ServerTime());
            http.ShouldHaveCalled("https://time-bridge.example/timezone/Asia/Kolkata");

            http.RespondWith(status: 500);
            Assert.True(DateTime.Now - await Utility.ServerTime() < TimeSpan.FromMinutes(1));

            Utility.ExecutionClient = ExecutionClientInterface.StreamProxyClient;
            Assert.True(DateTime.Now - await Utility.ServerTime() < TimeSpan.FromMinutes(1));
            http.ShouldHaveMadeACall().Times(2);
        }
        finally
        {
            Utility.ExecutionClient = default;
        }
    }

    [Fact]
    public void LocalTimeIsIndiaTime()
    {
        var utc = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        Assert.Equal(new DateTime(2024, 1, 1, 5, 30, 0), utc.LocalTime());
        Assert.Equal(new DateTime(2024, 1, 1, 5, 30, 0), utc.IndiaNow());
    }

    [Fact]
    public async Task EzvizTokenIsReadFromTheReply()
    {
        using var http = new HttpTest();
        http.RespondWithJson(new { code = "200", data = new { accessToken = "at.123", expireTime = 1 } });

        Assert.Equal("at.123", await Utility.GetEzvizToken("key", "secret"));
        http.ShouldHaveMadeACall().WithVerb(HttpMethod.Post).WithRequestBody("appKey=key&appSecret=secret");
    }

    [Fact]
    public void IpRangeListsEveryAddressOfTheBlock()
    {
        Assert.Equal(new[] { "10.1.2.8", "10.1.2.9", "10.1.2.10", "10.1.2.11" }, Utility.GetIPRange("10.1.2.9/30"));
        Assert.Equal(new[] { "10.1.2.9" }, Utility.GetIPRange("10.1.2.9/32"));
    }
}
