/*
 * Runs the main supervision loop every five seconds. Each pass runs the base WorkerCycle, then for
 * each stream reads its camera record and sets TimeOff from the camera's allowed time. It starts
 * the encoder child process when it should run and is absent, and kills it when it should not run.
 * Child error output is forwarded to LogMessageBuffer by child name, and any exit from the loop
 * kills every stream and stops the host.
 */
using Common;
using Common.Repositories.Models;
using CommandLine;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using ServiceOrchestration;
using System;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.ConstrainedExecution;
using System.Text.Json;
using System.Threading.Tasks;
using Common.Repositories;

namespace CamStreamProxy;

public class Worker : WorkerBase
{

    public readonly IHostApplicationLifetime _hostApplicationLifetime;

    public readonly IDatabaseAccess _databaseAccess;

    public Worker(IDatabaseAccess databaseAccess, IHostApplicationLifetime hostApplicationLifetime, CmdFlags cmdFlags)
        : base(databaseAccess, cmdFlags)
    {
        _hostApplicationLifetime = hostApplicationLifetime;
        _databaseAccess = databaseAccess;


        // Handlers are attached only to the streams present in Streams when the worker is
        // constructed.
        Streams.ForEach(stream =>
        {
            stream.ProcessExecutable.onError += ProcessExecutable_onError;
        });



    }

    void ProcessExecutable_onError(object? sender, DataReceivedEventArgs e)
    {
        // The sender must be a ChildProcess; otherwise the cast yields null and reading Name
        // throws.
        LogMessageBuffer((sender as ChildProcess).Name, e.Data);
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {

        try
        {



            while (!stoppingToken.IsCancellationRequested)
            {

                try
                {


                    await WorkerCycle();

                    Streams.ForEach(stream =>
                    {
                        var camObj = _databaseAccess.Context.Cameras.AsNoTracking().FirstOrDefault(m => m.Id == stream.Name);
                        // A stream with no matching camera row, looked up by Id equal to
                        // stream.Name, is treated as valid and keeps running.
                        var valid = camObj != null ? camObj.ValidTime(Vars.ExecuteMode == ExecuteMode.Server) : true;

                        if (!valid)
                        {
                            Logger.Log(stream.Name, "TIME OFF");
                        }

                        stream.TimeOff = !valid;



                        if (Vars.ExecuteMode == ExecuteMode.Client)
                        {

                            var telnetCheck = stream.TelnetCheck;
                            Logger.Log(stream.Name, $"[TELNET] {(telnetCheck ? "OK" : "NOT OK")}");

                        }

                        if (valid)
                        {

                            if (!stream.ProcessExists)
                            {

                                // Each start blocks this thread for one second before Id is read
                                // into ProcessId, which Stream.Kill relies on later.
                                stream.ProcessExecutable.Start(false, Int32.MaxValue);
                                stream.ProcessStartTime = DateTime.Now;
                                Thread.Sleep(1000);
                                stream.ProcessId = stream.ProcessExecutable.Id;
                            }

                        }
                        else
                        {

                            if (stream.ProcessExists)
                            {

                                // This kills through the child wrapper, not through Stream.Kill,
                                // so ProcessId and FreezeCounter are left as they were.
                                stream.ProcessExecutable.Kill();

                            }


                        }

                    });










                }
                catch (Exception e)
                {
                    Logger.Log("FATAL", e.ToString());

                }

                // On shutdown this throws OperationCanceledException outside the inner try; the
                // outer catch logs it as FATAL and the finally block runs.
                await Task.Delay(5000, stoppingToken);



            }
        }
        catch (Exception e)
        {
            Logger.Log("FATAL", e.ToString());
        }
        finally
        {

            Streams.ForEach(stream =>
            {
                stream.Kill();
            });

            _hostApplicationLifetime.StopApplication();
            Console.WriteLine("Exit Called");
        }

    }
}
