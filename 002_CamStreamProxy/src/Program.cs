/*
 * Parses command-line flags and sets the global execute mode and center and camera identity. It
 * then hosts ProcessWatcher and Worker as an application that can run as a Windows service,
 * sharing one database access object and the parsed flags.
 */
using Common;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using System;
using CamStreamProxy;
using Microsoft.Extensions.Hosting.WindowsServices;

class Program
{
    private static void Main(string[] args)
    {
        CmdFlags Flags = CmdFlags.Parse(args);
        if (Flags == null) return;

        


        if (Flags.mode == "client" || Flags.mode == "client-memory")
        {
            // The NoAuth client and Client mode are set only when the center id has to be prompted
            // for; when --id is given, neither is assigned here.
            if (Flags.centerUID == null)
            {


                Console.Write("\n\nPlease Enter the CenterId: ");
                Flags.centerUID = Console.ReadLine();

                Utility.ExecutionClient = ExecutionClientInterface.NoAuth;
                CamStreamProxy.Vars.ExecuteMode = ExecuteMode.Client;
            }


            Console.WriteLine("\nMode: Client, Center-ID : " + Flags.centerUID + "\n");
        }
        else
        {
            Console.WriteLine("\nMode: Server, Camera : " + Flags.camName + "\n");
            CamStreamProxy.Vars.ExecuteMode= ExecuteMode.Server;
        }




        CamStreamProxy.Vars.CenterId = Flags.centerUID;
        CamStreamProxy.Vars.CamName = Flags.camName;

        var builder = Host.CreateApplicationBuilder(args);

        builder.Services.AddWindowsService();


        // client-memory uses the parameterless DatabaseAccess; every other mode uses the
        // configured connection string.
        builder.Services.AddSingleton<IDatabaseAccess, DatabaseAccess>(
            f => Flags.mode == "client-memory" ? new DatabaseAccess() : new DatabaseAccess(Vars.DbConnectionString)
            );

        builder.Services.AddSingleton<CmdFlags>(f=>Flags);
        builder.Services.AddHostedService<ProcessWatcher>();
        builder.Services.AddHostedService<Worker>();

        IHost host = builder.Build();
        // Blocks until the host stops, which Worker triggers through StopApplication when its loop
        // ends.
        host.Run();
    }
}
