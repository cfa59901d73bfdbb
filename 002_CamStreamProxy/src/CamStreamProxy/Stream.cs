/*
 * Holds per-camera state shared by the worker and the watcher: source and publish addresses, the
 * tracked encoder process id, time-off and cooling flags, the last output message and a freeze
 * counter. It also has helpers that kill the tracked process or look up encoder processes by the
 * name cam-encoder-<Name>.
 */
using System;
using System.Diagnostics;
using System.Linq;

namespace CamStreamProxy
{
    public class CamLocalAddress
    {
        public string? IP { get; set; }
        public int Port { get; set; }
    }

    public class CamAdditionalDetails
    {
        public int CenterId { get; set; }
        public string CenterName { get; set; }
        public string CenterUID { get; set; }

    }

    public class Stream
    {
        public string Name { get; set; }

        public string SourceUrl { get; set; }

        public string PublishUrl { get; set; }

        public int ProcessId { get; set; }

        public bool TimeOff { get; set; }

        public string CWD { get; set; }

        public int MyProperty { get; set; }

        public string ExecutableProcessName { get { return "cam-encoder-" + Name; } }

        public CamAdditionalDetails AdditionalDetails { get; set; }

        public CamLocalAddress AddressPort { get; set; }

        public DateTime ProcessStartTime { get; set; }





        public ServiceOrchestration.ChildProcess ProcessExecutable { get; set; }

        public string LastMessageRecieved { get; set; }

        public bool CoolingMode { get; set; }

        public int FreezeCounter { get; set; } = 0;



        /// <summary>
        /// Clears FreezeCounter first, then kills the process tree for ProcessId. If that lookup
        /// fails, for example because ProcessId is 0 or the process has exited, the exception is
        /// swallowed and ProcessId keeps its old value.
        /// </summary>
        public void Kill()
        {
            try
            {
                FreezeCounter = 0;
                Process.GetProcessById(ProcessId).Kill(true);
                ProcessId = 0;

            }
            catch
            {


            }

        }


        /// <summary>
        /// Matches by process name, not by ProcessId, so it sees any process carrying this stream's
        /// encoder name; lookup errors read as false.
        /// </summary>
        public bool ProcessExists
        {
            get
            {

                try
                {

                    return Process.GetProcessesByName(ExecutableProcessName).Any();

                }
                catch (Exception e)
                {
                    return false;
                }
            }
        }

        public int ProcessCount
        {
            get
            {

                try
                {

                    return Process.GetProcessesByName(ExecutableProcessName).Length;

                }
                catch (Exception e)
                {
                    return 0;
                }
            }
        }


        /// <summary>
        /// Probes AddressPort on every read, passing 3000 to Common.Utility.TelnetCheck;
        /// AddressPort must be set, or reading it throws.
        /// </summary>
        public bool TelnetCheck => Common.Utility.TelnetCheck(this.AddressPort.IP, this.AddressPort.Port, 3000);





    }


}
