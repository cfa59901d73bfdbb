/*
 * Writes a log line to the console with the given name and a local timestamp, then sends the same
 * message with center, mode, version and server fields to a GELF endpoint.
 */
using AppLogger;
using System;
using System.Net.Sockets;

namespace CamStreamProxy
{
    internal static class Logger
    {

        public static ExecuteMode ExecuteMode { get; set; }

       static GelfLogger _gelfLogger;

        public static void Log(string Name, string message)
        {

            string logInfo = $"[{Name}][{DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")}] {message}";


            Console.WriteLine(logInfo);


            var msg = new
            {
                centerId = Vars.CenterId,
                camName = Name,
                className = Vars.CenterName,
                message = message,
                executeMode = Vars.ExecuteMode.ToString().ToUpper() + $" v{Vars.Version}",
                module = "proxy-service",
                mac = Vars.StreamingServer?.ServerName
            };


            // The GELF client is built once, on the first call, from the ip and port members of
            // Vars.GelfServer, which are read dynamically.
            _gelfLogger ??= new GelfLogger(((dynamic)Vars.GelfServer).ip, ((dynamic)Vars.GelfServer).port);



            _gelfLogger.Log(msg);



        }
    }
}
