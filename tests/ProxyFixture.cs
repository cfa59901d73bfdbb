using System.Diagnostics;
using CamStreamProxy;
using Common;
using Common.Repositories.Models;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Tests;

/// <summary>
/// The proxy's parts on the in-memory DatabaseAccess, with a centre of the test's own
/// ("TESTCENTRE", on the seeded server-1) and a shell script as the encoder: it writes its
/// arguments, one a line, to args.txt in its working folder, then prints a changing line to
/// standard error until killed, or the same line while a file named like it plus ".frozen" exists.
/// </summary>
public abstract class ProxyFixture : IDisposable
{
    protected readonly DatabaseAccess db = new DatabaseAccess();
    protected readonly string temp = Directory.CreateTempSubdirectory().FullName;
    protected readonly string encoder;

    protected ProxyFixture()
    {
        encoder = Path.Combine(temp, "encoder.sh");
        File.WriteAllText(encoder, "#!/bin/sh\nprintf '%s\\n' \"$@\" > args.txt\ni=0\nwhile :; do\n  [ -e \"$0.frozen\" ] || i=$((i+1))\n  echo \"Frame=$i\" >&2\n  sleep 0.2\ndone\n");
        File.SetUnixFileMode(encoder, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        db.Context.TrainingCenters.Add(new TrainingCenter { Id = 50, CenterName = "Test Centre", Uid = "TESTCENTRE", StreamServer = "server-1" });
        db.Context.SaveChanges();
    }

    public virtual void Dispose()
    {
        foreach (var p in Process.GetProcesses())
        {
            try
            {
                if (p.ProcessName.StartsWith("cam-encoder-t-")) p.Kill(true);
            }
            catch (InvalidOperationException) { }
        }
        Vars.CenterId = Vars.CenterName = Vars.CamName = null;
        Vars.ExecuteMode = default;
        Vars.StreamingServer = null;
        Vars.Streams = new List<CamStreamProxy.Stream>();
        Directory.Delete(temp, true);
    }

    protected Camera AddCamera(string id, bool enabled = true, bool staticIp = false, bool forceStart = true)
    {
        var camera = new Camera
        {
            Id = id,
            Name = id,
            TrainingCenterId = 50,
            Code = "CODE1",
            LanIp = "127.0.0.1",
            PublicStream = "rtsp://127.0.0.1:8554/public " + id,
            PublishUrl = "rtsp://127.0.0.1:8554/cam " + id,
            Enabled = enabled,
            StaticIp = staticIp,
            ForceStart = forceStart
        };
        db.Context.Cameras.Add(camera);
        db.Context.SaveChanges();
        var copy = new[] { "", Path.Combine("cam-services", id) }.Select(m => Path.Combine(AppContext.BaseDirectory, m, "cam-encoder-" + id));
        foreach (var file in copy.Where(File.Exists)) File.Delete(file);
        return camera;
    }

    /// <summary>
    /// Parses the flags and sets the statics as Program does.
    /// </summary>
    protected static CmdFlags Flags(params string[] args)
    {
        var flags = CmdFlags.Parse(args);
        Vars.ExecuteMode = flags.mode == "client" || flags.mode == "client-memory" ? ExecuteMode.Client : ExecuteMode.Server;
        Vars.CenterId = flags.centerUID;
        Vars.CamName = flags.camName;
        return flags;
    }

    /// <summary>
    /// Starts Worker as a hosted service, as Program registers it.
    /// </summary>
    protected IHost StartWorker(CmdFlags flags)
    {
        var builder = Host.CreateApplicationBuilder();
        builder.Logging.ClearProviders();
        builder.Services.AddSingleton<IDatabaseAccess>(db);
        builder.Services.AddSingleton(flags);
        builder.Services.AddHostedService<Worker>();
        var host = builder.Build();
        host.Start();
        return host;
    }

    protected static void WaitFor(Func<bool> condition, int seconds = 10)
    {
        var until = DateTime.Now.AddSeconds(seconds);
        while (!condition())
        {
            Assert.True(DateTime.Now < until, "timed out");
            Thread.Sleep(100);
        }
    }
}
