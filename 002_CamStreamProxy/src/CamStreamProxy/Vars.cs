/*
 * Holds process-wide static settings and shared state: the database connection string, service
 * URLs, API and RTSP credentials, and the GELF target. It also holds the center and camera
 * identity set at startup, the execute mode, and the Streams list that the worker and watcher
 * iterate.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using Common;
using Common.Repositories.Models;
using Flurl.Http;
using ExecuteMode = CamStreamProxy.ExecuteMode;

namespace CamStreamProxy;
public class Vars
{
    

    public static string DbConnectionString => "Server=host.streamhub.example,55678;Database=camera-streams-db;user=<DB_USER>;password=<DB_PASSWORD>;TrustServerCertificate=True";


    public static string Version = "2.2.0";




    public static int Worker = 1;

    public static StreamingServer StreamingServer;



    public static string ServerUrl = "https://api.streamhub.example";






    public static string AssetUrl = "https://files.streamhub.example";

    public static string BridgeUrl = "https://relay.streamhub.example";



    public static string RtspServerUrl = "https://media.streamhub.example";

    public static string RootDomain = "host.streamhub.example";

    /// <summary>
    /// RootDomain is declared above, so static initializers, which run in textual order, have
    /// already set it when this object is built; Logger reads ip and port from it dynamically.
    /// </summary>
    public static object GelfServer = new { ip = RootDomain, port = 12201 };

    public static string admin_token = "<ADMIN_API_TOKEN>";


    public static string rtsp_token = "<RTSP_USER>:<RTSP_PASSWORD>";




    public static int LogDaysToRetain = 7;

    public static string CenterId, CenterName, CamName;

    /// <summary>
    /// Creates the logs folder under the application base directory on read if it is missing, so
    /// callers can write into the returned path directly.
    /// </summary>
    public static string logsDir
    {
        get
        {

            var dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
            if (!Directory.Exists(dir))
            {

                Directory.CreateDirectory(dir);
            }

            return dir;
        }
    }





    public static string RootDir => AppDomain.CurrentDomain.BaseDirectory;

    public static string PidFile => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "process.pid");




    public static string ENV => Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT");

    public static ExecuteMode ExecuteMode { get; set; }

    public static void Init()

    {





    }






    public static List<Stream> Streams = new List<Stream>();





}
