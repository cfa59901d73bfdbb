/*
 * Runs a background health loop over the shared stream list. Each pass reports this center's
 * health to the API, then for each stream applies hourly cooling windows and checks for frozen
 * output or a missing media-server path. It kills the encoder process when these checks keep
 * failing. Per-stream state lives on the Stream objects (CoolingMode, FreezeCounter), plus a
 * static buffer of the last message seen for each stream name. A pass waits four seconds after it
 * ends, plus one second inside FrameCheck for each stream that is neither off nor cooling.
 */
using Common;
using Flurl.Http;
using Microsoft.Extensions.Hosting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace CamStreamProxy
{
    public class ProcessWatcher : BackgroundService
    {

        DateTime serviceStart = DateTime.Now.AddMinutes(1);

        /// <summary>
        /// Maps a stream name to the last LastMessageRecieved value seen; it is static, and each
        /// constructor call replaces it with an empty dictionary.
        /// </summary>
        static Dictionary<string, string> MessageBuffer;


        CmdFlags Flags;

        public ProcessWatcher(CmdFlags cmdFlags)
        {


            MessageBuffer = new Dictionary<string, string>();

            Logger.Log("IPC", "Process Watcher Started");
            this.Flags = cmdFlags;

        }
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {

            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {

                  
                    await PostHealthCheck();


                    // Streams are checked one after another and the pass waits for them, so a
                    // failed check ends up in the catch below.
                    foreach (var stream in Vars.Streams)
                    {

                      

                        await CoolingModeCheck(stream);
                        await FrameCheck(stream);
                    }



                }
                catch (Exception e)
                {
                    Logger.Log("FATAL", e.ToString());
                }

                // On shutdown this delay throws OperationCanceledException outside the try, which
                // ends ExecuteAsync.
                await Task.Delay(4000, stoppingToken);
            }
        }



        /// <summary>
        /// Builds 23 windows starting at 01:00 through 23:00 of the server date, each coolingPeriod
        /// seconds long, and 00:00 has no window. With the default 60, a time of 14:00:30 falls in
        /// 14:00:00–14:01:00, so CoolingMode becomes true and any running encoder is killed.
        /// </summary>
        public async Task CoolingModeCheck(Stream stream)
        {

            // Time is taken from the server clock in Asia/Kolkata, and the windows are built on
            // that time's date.
            var time = await Utility.ServerTime("Asia/Kolkata");

            var ConfiguredCoolingPeriods =
            Enumerable.Range(1, 23).Select(m => new
            {
                start = time.Date.AddHours(m),
                end = time.Date.AddHours(m).AddSeconds(Flags.coolingPeriod)
            });





            stream.CoolingMode = ConfiguredCoolingPeriods.Any(m => time >= m.start && time <= m.end);


            if (stream.CoolingMode)
            {
                if (stream.ProcessExists)
                {
                    stream.Kill();
                }

                Logger.Log(stream.Name, $"COOLING MODE ON for {Flags.coolingPeriod}s");

            }

        }
        /// <summary>
        /// A check fails when the message equals the buffered one or the path lookup returns false;
        /// the first sighting of a stream only fills the buffer. Failures raise FreezeCounter and a
        /// pass with both checks good resets it. The kill happens on the eleventh failure in a row,
        /// because the test is greater than 10.
        /// </summary>
        public async Task FrameCheck(Stream stream)
        {

            Logger.Log(stream.Name, stream.LastMessageRecieved);

            // Streams outside their allowed time or in cooling are skipped with a cleared counter,
            // so a pause does not count toward a kill.
            if (stream.TimeOff || stream.CoolingMode)
            {
                stream.FreezeCounter = 0;
                return;
            }

            bool frame_failed = false;
            bool path_check_failed = false;

            if (!MessageBuffer.ContainsKey(stream.Name))
            {

                MessageBuffer.Add(stream.Name, stream.LastMessageRecieved);
            }
            else
            {
                if (MessageBuffer[stream.Name] == stream.LastMessageRecieved)
                {
                    frame_failed = true;

                    Logger.Log(stream.Name, $"[{stream.FreezeCounter}] Frame Freeze Detected");
                }
                else
                {
                    MessageBuffer[stream.Name] = stream.LastMessageRecieved;

                    frame_failed = false;
                    stream.FreezeCounter = 0;
                }

            }

            if ((await GetStreamStatus(stream.Name))==false) { 
                
                Logger.Log(stream.Name, "Stream Path Doesn't Exists");
                path_check_failed= true;
            
            }

            if (frame_failed|path_check_failed)
            {
                stream.FreezeCounter++;
            }
            else
            {
                stream.FreezeCounter = 0;
            }


            if (stream.FreezeCounter > 10)
            {
                Logger.Log(stream.Name, $"{stream.FreezeCounter} Killing Process {stream.ProcessId} due to Frame Freeze");
                stream.Kill();
            }

            await Task.Delay(1000);

        }

        /// <summary>
        /// Skipped in server mode. AllowAnyHttpStatus means an error status does not throw, and
        /// network failures are only logged, so the watcher loop continues.
        /// </summary>
        public async Task PostHealthCheck()
        {

            if (Vars.ExecuteMode == ExecuteMode.Server) return; 

            try
            {

                await $"{Vars.ServerUrl}/admin/center/stream-proxy-health/{Vars.CenterId}"
                          .WithOAuthBearerToken(Vars.admin_token)
                          .AllowAnyHttpStatus()
                          .PutAsync();



            }
            catch (Exception e)
            {



                Logger.Log("", e.ToString());


            }






        }


        /// <summary>
        /// In server mode the path is always reported as present, with no request made.
        /// </summary>
        public async Task<bool> GetStreamStatus(string Name)
        {

            if (Vars.ExecuteMode == ExecuteMode.Server) return true;

            try
            {

                // Credentials come from rtsp_token split at ':' into user and password. A 200
                // counts only when source.id is present; if source is absent, the indexing throws,
                // and the exception is caught, logged and gives false, as does any other status.
                var res = await $"{Vars.StreamingServer.ApiUrl}/paths/get/cam-{Name}"
                           .WithBasicAuth(Vars.rtsp_token.Split(':')[0], Vars.rtsp_token.Split(':')[1])
                           .AllowAnyHttpStatus()
                           .GetAsync();

                if (res.StatusCode == 200)
                {
                    var streamId = (await res.GetJsonAsync<JsonObject>())["source"]["id"];

                    Logger.Log(Name, $"[Stream] {streamId}");
                    return streamId != null;
                }



            }
            catch (Exception e)
            {



                Logger.Log(Name, e.ToString());


            }

            return false;
        }



    }
}
