using CamStreamProxy;
using Common;
using Flurl.Http.Testing;

namespace Tests;

public class WatcherTests : ProxyFixture
{
    readonly HttpTest http = new HttpTest();

    public WatcherTests() => AddCamera("t-watch");

    public override void Dispose()
    {
        Utility.ExecutionClient = default;
        http.Dispose();
        base.Dispose();
    }

    CamStreamProxy.Stream ClientStream(out ProcessWatcher watcher, params string[] args)
    {
        var flags = Flags(new[] { "--mode", "client-memory", "--id", "TESTCENTRE", "--ffmpeg", encoder }.Concat(args).ToArray());
        watcher = new ProcessWatcher(flags);
        return new Worker(db, null, flags).Streams.Single();
    }

    static void StartEncoder(CamStreamProxy.Stream stream)
    {
        stream.LastMessageRecieved = null;
        stream.ProcessExecutable.Start(false, int.MaxValue);
        stream.ProcessId = stream.ProcessExecutable.Id;
        WaitFor(() => stream.ProcessExists && stream.LastMessageRecieved != null);
    }

    void PathPresent() => http.RespondWithJson(new { name = "cam-t-watch", source = new { type = "rtspSession", id = "s1" } });

    [Fact]
    public async Task FrozenLinesAndMissingPathsCountUntilTheEncoderIsKilled()
    {
        var stream = ClientStream(out var watcher);
        async Task<int> Pass(string line)
        {
            stream.LastMessageRecieved = line;
            await watcher.FrameCheck(stream);
            return stream.FreezeCounter;
        }

        PathPresent();
        Assert.Equal(0, await Pass("frame=1"));
        PathPresent();
        Assert.Equal(1, await Pass("frame=1"));
        PathPresent();
        Assert.Equal(0, await Pass("frame=2"));
        http.RespondWith(status: 404);
        Assert.Equal(1, await Pass("frame=3"));
        http.RespondWithJson(new { name = "cam-t-watch", source = new { type = "rtspSession" } });
        Assert.Equal(1, await Pass("frame=4"));
        http.ShouldHaveCalled("https://rtsp-api.example/server-1/paths/get/cam-t-watch").WithVerb(HttpMethod.Get).WithBasicAuth("<RTSP_USER>", "<RTSP_PASSWORD>");

        stream.FreezeCounter = 5;
        stream.TimeOff = true;
        Assert.Equal(0, await Pass("frame=4"));
        stream.TimeOff = false;
        stream.FreezeCounter = 5;
        stream.CoolingMode = true;
        Assert.Equal(0, await Pass("frame=4"));
        stream.CoolingMode = false;

        StartEncoder(stream);
        File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "cam-encoder-t-watch.frozen"), "");
        try
        {
            Thread.Sleep(500);
            PathPresent();
            await watcher.FrameCheck(stream);
            stream.FreezeCounter = 9;
            PathPresent();
            await watcher.FrameCheck(stream);
            Assert.Equal(10, stream.FreezeCounter);
            Assert.True(stream.ProcessExists);
            PathPresent();
            await watcher.FrameCheck(stream);
            Assert.False(stream.ProcessExists);
        }
        finally
        {
            File.Delete(Path.Combine(AppContext.BaseDirectory, "cam-encoder-t-watch.frozen"));
        }
    }

    [Fact]
    public async Task StreamPathIsPresentOnlyWithASourceIdOrInServerMode()
    {
        ClientStream(out var watcher);
        PathPresent();
        Assert.True(await watcher.GetStreamStatus("t-watch"));
        http.RespondWithJson(new { name = "cam-t-watch" });
        Assert.False(await watcher.GetStreamStatus("t-watch"));
        http.RespondWith(status: 404);
        Assert.False(await watcher.GetStreamStatus("t-watch"));

        using var serverHttp = new HttpTest();
        var server = new ProcessWatcher(Flags("--mode", "server", "--camName", "t-watch", "--liveOutput", temp, "--ffmpeg", encoder));
        Assert.True(await server.GetStreamStatus("t-watch"));
        serverHttp.ShouldNotHaveMadeACall();
    }

    [Fact]
    public async Task CoolingWindowKillsTheEncoder()
    {
        var stream = ClientStream(out var never, "--coolingPeriod", "0");
        StartEncoder(stream);
        await never.CoolingModeCheck(stream);
        Assert.False(stream.CoolingMode);
        Assert.True(stream.ProcessExists);

        var hourLong = new ProcessWatcher(Flags("--mode", "client-memory", "--id", "TESTCENTRE", "--coolingPeriod", "3600"));
        var expected = DateTime.Now.Hour >= 1;
        await hourLong.CoolingModeCheck(stream);
        Assert.Equal(expected, stream.CoolingMode);
        Assert.Equal(!expected, stream.ProcessExists);
    }

    [Fact]
    public async Task AFailedPassIsCaughtAndTheNextPassRuns()
    {
        ClientStream(out var watcher);
        Utility.ExecutionClient = ExecutionClientInterface.API;
        http.ForCallsTo("https://time-bridge.example/*").SimulateTimeout();
        await watcher.StartAsync(CancellationToken.None);
        WaitFor(() => http.CallLog.Count(m => m.Request.Verb == HttpMethod.Put) == 2);
        await watcher.StopAsync(CancellationToken.None);
    }

    [Fact]
    public async Task HealthIsPutForTheCentreInClientModeOnly()
    {
        ClientStream(out var watcher);
        await watcher.PostHealthCheck();
        http.ShouldHaveCalled("https://api.streamhub.example/admin/center/stream-proxy-health/TESTCENTRE").WithVerb(HttpMethod.Put).WithOAuthBearerToken("<ADMIN_API_TOKEN>").Times(1);

        var server = new ProcessWatcher(Flags("--mode", "server", "--camName", "t-watch", "--liveOutput", temp, "--ffmpeg", encoder));
        await server.PostHealthCheck();
        http.ShouldHaveMadeACall().Times(1);
    }
}
