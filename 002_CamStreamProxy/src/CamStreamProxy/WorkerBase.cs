#define ALLOW_MULTIPLE_INSTANCES
#undef ALLOW_MULTIPLE_INSTANCES

using LinqKit;
using Common;
using Common.Repositories.Models;
using Microsoft.Extensions.Hosting;
using System.Diagnostics;
using ServiceOrchestration;
using Microsoft.EntityFrameworkCore;

namespace CamStreamProxy
{
    /// <summary>
    /// StreamProxy worker. provisioned with the details of
    /// cameras processes to spawn. 
    /// </summary>
    public abstract class WorkerBase : BackgroundService
    {
        //SECTION: Public Properties
        public string FfmpegArgs { get; set; }

        // Camera streams read from the database
        public List<Stream> Streams { get; set; }

        //SECTION: Public Objects
        public LorvetixCamStreamsContext context { get; set; }

        /// <summary>
        /// input flags for the application
        /// </summary>
        public CmdFlags Flags { get; set; }

        public Dictionary<string, int> FreezeCounter;

        // initialize a Worker
        public WorkerBase(IDatabaseAccess databaseAccess, CmdFlags cmdFlags)
        {
            context = databaseAccess.Context;

            FfmpegArgs = context.AppConfigs
                .FirstOrDefault(m => m.Category == "stream-proxy" && m.Key == "ffmpeg.client")
                ?.Value;

            List<Stream> streams = new List<Stream>();

            if ( Vars.ExecuteMode == ExecuteMode.Client)
            {

                Logger.Log("STREAM-PROXY-CLIENT", "Fetching Camera Details");

                streams = (from camera in context.Cameras
                           join trainingCenter in context.TrainingCenters
                           on camera.TrainingCenterId equals trainingCenter.Id
                           where trainingCenter.Uid == cmdFlags.centerUID
                           && camera.Enabled
                           && camera.StaticIp == false
                           select new Stream
                           {
                               Name = camera.Id,
                               SourceUrl = String.Format("rtsp://admin:{0}@{1}:554", camera.Code, camera.LanIp),
                               PublishUrl = camera.PublishUrl,
                               ProcessId = 0,
                               AdditionalDetails = new CamAdditionalDetails
                               {
                                   CenterId = camera.TrainingCenterId ?? 0,
                                   CenterName = trainingCenter.CenterName,
                                   CenterUID = trainingCenter.Uid,
                               },
                               CWD = AppDomain.CurrentDomain.BaseDirectory,
                               AddressPort = new CamLocalAddress
                               {
                                   IP = camera.LanIp,
                                   Port = 554
                               }
                           }).ToList();
            }
            else if (Vars.ExecuteMode == ExecuteMode.Server)
            {
                Logger.Log("STREAM-PROXY-SERVER", "Fetching Camera Details");

                var camera = context.Cameras.Find(cmdFlags.camName);
                var trainingCenter = camera == null ? null : context.TrainingCenters.Find(camera.TrainingCenterId);

                if (camera != null)
                {
                    streams = new List<Stream>()
                    {
                        new Stream()
                        {
                            Name = camera.Id,
                            SourceUrl = camera.PublicStream,
                            PublishUrl = Path.Combine(cmdFlags.outputFolder, camera.Id, "index.m3u8"),
                            ProcessId = 0,
                            AdditionalDetails = new CamAdditionalDetails
                            {
                                CenterId = camera.TrainingCenterId ?? 0,
                                CenterName = trainingCenter?.CenterName,
                                CenterUID = trainingCenter?.Uid,
                            },
                            CWD = Path.Combine(cmdFlags.outputFolder, camera.Id)
                        }
                    };
                }
            }



            Vars.CenterName = streams.FirstOrDefault()?.AdditionalDetails.CenterName;

            if (Vars.CenterId == null)
            {
                Vars.CenterId = streams.FirstOrDefault()?.AdditionalDetails.CenterUID;
            }

            
            Vars.StreamingServer = context.TrainingCenters
                .Include(m => m.StreamServerNavigation)
                .FirstOrDefault(m => m.Uid == Vars.CenterId)?
                .StreamServerNavigation;

            Logger.Log("SERVER", Vars.CenterName + ": Cameras - " + String.Join(", ", streams.Select(m => m.Name)));

            Func<string, bool> process_exists = (string name) =>
            {
                return Process.GetProcessesByName("cam-encoder-" + name).Any();
            };

            streams.ForEach(stream =>
            {
                var processName = stream.ExecutableProcessName;

                var ffmpegFileInfo = new FileInfo(
                    Path.Combine(AppDomain.CurrentDomain.BaseDirectory, processName + (OperatingSystem.IsWindows() ? ".exe" : "")));

                if (Vars.ExecuteMode == ExecuteMode.Server)
                {
                    ffmpegFileInfo = new FileInfo(
                    Path.Combine(
                        AppDomain.CurrentDomain.BaseDirectory, 
                        "cam-services",
                        stream.Name,
                        processName + (OperatingSystem.IsWindows() ? ".exe" : "")));
                }


                if (ffmpegFileInfo.Exists 
                    && process_exists.Invoke(stream.Name))
                {
#if (!ALLOW_MULTIPLE_INSTANCES)
                    try
                    {
                        Process.GetProcessesByName(processName).ForEach(p => 
                        { 
                            p.Kill(true);
                        });
                    }
                    catch { }
#endif
                }



                if (!ffmpegFileInfo.Exists)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(ffmpegFileInfo.FullName));

                    File.Copy(
                    cmdFlags.ffmpegBinary,
                    ffmpegFileInfo.FullName,
                    true);
                }

                ChildProcess proc = new ChildProcess(
                    stream.Name,
                    ffmpegFileInfo.FullName,
                    null,
                    stream.CWD);



                if (Vars.ExecuteMode == ExecuteMode.Client)
                {
                    var processArgs = FfmpegArgs
                    .Replace("{source}", "\"" + stream.SourceUrl + "\"")
                    .Replace("{target}", "\"" + stream.PublishUrl + "\"");

                    proc.SetArguments(processArgs);
                }
                else if (Vars.ExecuteMode == ExecuteMode.Server)
                {



                    var ffmpegServer = context.AppConfigs
                                .FirstOrDefault(m => 
                                m.Category == "stream-proxy" 
                                && m.Key == "ffmpeg.server")
                                ?.Value;

                    ffmpegServer = ffmpegServer
                        .Replace("{source}", stream.SourceUrl)
                        .Replace("{target}", stream.PublishUrl);

                    proc.SetArguments(ffmpegServer);

                    Directory.CreateDirectory(stream.CWD);
                }
                stream.ProcessExecutable = proc;
            });

            Streams = streams;

            Vars.Streams = streams;
        }

        public async Task WorkerCycle()
        {
        }

        protected void LogMessageBuffer(string Name, string Message)
        {
            var stream = Streams.FirstOrDefault(m => m.Name == Name);

            var lowerCaseMessage = Message?.Trim().ToLower();

            stream.LastMessageRecieved = lowerCaseMessage;
        }
    }

    public enum ExecuteMode
    {
        Client,
        Server
    }
}
