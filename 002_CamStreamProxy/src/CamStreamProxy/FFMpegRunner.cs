/*
 * Keeps a hosted worker idle until shutdown, waking every five seconds to check the stopping
 * token; on any exit it kills each stream in Streams and asks the host to stop.
 */
using Common;
using CamStreamProxy;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

namespace CamStreamProxy;

public class FFMpegRunner : WorkerBase
{


    public readonly IHostApplicationLifetime _hostApplicationLifetime;


    public FFMpegRunner(IDatabaseAccess databaseAccess, IConfiguration configuration, IHostApplicationLifetime hostApplicationLifetime, CmdFlags cmdFlags)
       : base(databaseAccess, cmdFlags)
    {
        _hostApplicationLifetime = hostApplicationLifetime;
        



    }



    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {

        try
        {



            while (!stoppingToken.IsCancellationRequested)
            {




                // The delay takes no token, so a stop request is only noticed after the current
                // five seconds have passed.
                await Task.Delay(5000);


            }
        }
        catch (Exception e)
        {
            throw;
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
