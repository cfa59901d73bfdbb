/*
 * Builds a fresh in-memory database context for unit tests and seeds it with a small data set: two
 * app-config entries, two streaming servers, one training center and one camera attached to that
 * center.
 */
namespace Common;

using Common.Repositories.Models;
using Microsoft.EntityFrameworkCore;
using System;

/// <summary>
/// Provides DbContext used for Unit Testing.
/// </summary>
public class InMemoryDbContext
{
    public static LorvetixCamStreamsContext GetInstance()
    {
        var options = new DbContextOptionsBuilder<LorvetixCamStreamsContext>();
        // A new GUID as the database name gives each call its own separate store, so tests never
        // share data. Sensitive data logging lets EF Core log messages include entity values.
        options.UseInMemoryDatabase(Guid.NewGuid().ToString()).EnableSensitiveDataLogging(true);
        LorvetixCamStreamsContext context = new LorvetixCamStreamsContext(options.Options);
        // Seeding runs before the context is returned, so callers get populated data right away.
        Init(context);
        return context;
    }

    /// <summary>
    /// Adds the seed entities to the given context and saves them. The center has a fixed Id of 1,
    /// so run this once per store.
    /// </summary>
    public static void Init(LorvetixCamStreamsContext context)
    {
        context.AppConfigs.AddRange(
            new() { Category = "stream-proxy", Key = "ffmpeg.client", Value = "-rtsp_transport tcp -i {source} -c:v copy -c:a copy -f rtsp {target}" },
            new() { Category = "stream-proxy", Key = "ffmpeg.server", Value = "-thread_queue_size 32768 -rtsp_transport tcp -i \"{source}\" -f hls -c:v copy -c:a copy -hls_time 10 -hls_list_size 10 -hls_allow_cache 0 -segment_list_flags +live -strftime 1 -strftime_mkdir 1 -segment_time 10:00:00 -hls_segment_filename segment-%Y-%m-%d-%H%M%S.ts -y \"{target}\" " }
        );

        // Only server-1 is kept in a local variable, because the center below uses it as its
        // streaming server navigation.
        StreamingServer server = context.StreamingServers.Add(new StreamingServer() { ServerName = "server-1", Active = true, Domain = "streams.example:8554", CredsRead = "admin:<read-password>", CredsWrite = "admin:<write-password>", ApiUrl = "https://rtsp-api.example/server-1" }).Entity;

        context.StreamingServers.Add(new StreamingServer() { ServerName = "server-2", Active = true, Domain = "streams.example:8555", CredsRead = "admin:<read-password>", CredsWrite = "admin:<write-password>", ApiUrl = "https://rtsp-api.example/server-2" });

        // Both the center's StreamServer name and its StreamServerNavigation point at server-1.
        // The camera's PublishUrl is built from that navigation's Domain.
        TrainingCenter center = context.TrainingCenters.Add(new()
        {
            Id = 1,
            Address = "",
            CenterId = "",
            CenterName = "TEST CENTER",
            CompanyId = 1,
            District = "",
            Email = "",
            Phone = "",
            ProxyLastOnline = DateTime.Now,
            Uid = "AABBCCDDEEFF",
            StreamServer = "server-1",
            StreamServerNavigation = server
        }).Entity;


        // StartTime and EndTime are left unset, so ValidTime's schedule check fails. ForceStart is
        // true, so ValidTime still reports this camera as valid.
        context.Cameras.AddRange(
            new Camera()
            {
                Id = "demo-test-cam-01",
                Sn = "01",
                Name = "Cam-01",
                LanIp = "192.168.0.3",
                Code = "FJAOVM",
                TrainingCenterId = center.Id,
                TrainingCenter = center,
                PublicStream = "rtsp://admin:<camera-password>@192.168.0.3:554",
                PublishUrl = "rtsp://admin:<write-password>@" + center.StreamServerNavigation.Domain + "/cam-demo-test-cam-01",
                Enabled = true,
                StaticIp = false,
                ForceStart = true
            }
        );
        // A single SaveChanges call writes all the seeded entities together.
        context.SaveChanges();
    }
}
