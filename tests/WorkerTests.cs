using System.Diagnostics;
using CamStreamProxy;

namespace Tests;

public class WorkerTests : ProxyFixture
{
    [Fact]
    public void ServerModeNeedsCameraAndOutputFlags()
    {
        Assert.Equal("Parameters Null", Assert.Throws<Exception>(() => CmdFlags.Parse(new[] { "--mode", "server", "--liveOutput", temp })).Message);
        Assert.Equal("Parameters Null", Assert.Throws<Exception>(() => CmdFlags.Parse(new[] { "--mode", "server", "--camName", "c" })).Message);
        Assert.Equal("client-memory", CmdFlags.Parse(new[] { "--mode", "client-memory", "--id", "X" }).mode);
        var defaults = CmdFlags.Parse(new string[0]);
        Assert.Equal(("client", "ffmpeg.exe", 60), (defaults.mode, defaults.ffmpegBinary, defaults.coolingPeriod));
        Assert.Null(CmdFlags.Parse(new[] { "--bogus" }));
        var exitCode = Environment.ExitCode;
        Environment.ExitCode = 0;
        Assert.Equal(1, exitCode);
    }

    [Fact]
    public async Task ClientRunsOneEncoderPerEnabledCameraAndStartsItAgain()
    {
        AddCamera("t-client");
        AddCamera("t-client-off", enabled: false);
        AddCamera("t-client-static", staticIp: true);
        using var host = StartWorker(Flags("--mode", "client-memory", "--id", "TESTCENTRE", "--ffmpeg", encoder));

        var stream = Assert.Single(Vars.Streams);
        Assert.Equal("t-client", stream.Name);
        Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, "cam-encoder-t-client")));
        Assert.Equal("server-1", Vars.StreamingServer.ServerName);
        WaitFor(() => stream.ProcessId != 0 && stream.ProcessExists);
        Assert.Equal(
            new[] { "-rtsp_transport", "tcp", "-i", "rtsp://admin:CODE1@127.0.0.1:554", "-c:v", "copy", "-c:a", "copy", "-f", "rtsp", "rtsp://127.0.0.1:8554/cam t-client" },
            File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "args.txt")));
        WaitFor(() => stream.LastMessageRecieved?.StartsWith("frame=") == true);

        var first = stream.ProcessId;
        Process.GetProcessById(first).Kill();
        WaitFor(() => stream.ProcessExists && stream.ProcessId != first);

        await host.StopAsync();
        Assert.False(stream.ProcessExists);
    }

    [Fact]
    public async Task EncoderIsStoppedOutsideTheCameraHours()
    {
        var camera = AddCamera("t-hours", forceStart: false);
        camera.StartTime = new TimeOnly(1);
        camera.EndTime = TimeOnly.MaxValue;
        db.Context.SaveChanges();
        using var host = StartWorker(Flags("--mode", "client-memory", "--id", "TESTCENTRE", "--ffmpeg", encoder));
        var stream = Assert.Single(Vars.Streams);
        WaitFor(() => stream.ProcessId != 0 && stream.ProcessExists);
        Assert.False(stream.TimeOff);

        camera.EndTime = new TimeOnly(1);
        db.Context.SaveChanges();
        WaitFor(() => stream.TimeOff && !stream.ProcessExists);
        await host.StopAsync();
    }

    [Fact]
    public async Task ServerRelaysThePublicStreamToHls()
    {
        AddCamera("t-server");
        var live = Path.Combine(temp, "live");
        using var host = StartWorker(Flags("--mode", "server", "--camName", "t-server", "--liveOutput", live, "--ffmpeg", encoder));

        var stream = Assert.Single(Vars.Streams);
        Assert.Equal(Path.Combine(live, "t-server", "index.m3u8"), stream.PublishUrl);
        Assert.Equal("TESTCENTRE", Vars.CenterId);
        Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, "cam-services", "t-server", "cam-encoder-t-server")));
        var args = Path.Combine(live, "t-server", "args.txt");
        WaitFor(() => File.Exists(args) && File.ReadAllLines(args).Length > 0 && stream.ProcessExists);
        var lines = File.ReadAllLines(args);
        Assert.Equal(new[] { "-thread_queue_size", "32768", "-rtsp_transport", "tcp", "-i", "rtsp://127.0.0.1:8554/public t-server", "-f", "hls" }, lines.Take(8));
        Assert.Equal(new[] { "-y", stream.PublishUrl }, lines.TakeLast(2));

        await host.StopAsync();
        Assert.False(stream.ProcessExists);

        var orphan = AddCamera("t-orphan");
        orphan.TrainingCenterId = null;
        db.Context.SaveChanges();
        Assert.Equal("t-orphan", new Worker(db, null, Flags("--mode", "server", "--camName", "t-orphan", "--liveOutput", live, "--ffmpeg", encoder)).Streams.Single().Name);
    }
}
