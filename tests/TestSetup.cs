using System.Runtime.CompilerServices;
using CamStreamProxy;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests;

static class TestSetup
{
    /// <summary>
    /// Points the proxy's GELF logger at this machine before anything logs, so no test resolves
    /// or reaches the log server named in Vars.
    /// </summary>
    [ModuleInitializer]
    internal static void KeepLogsLocal()
    {
        Vars.GelfServer = Activator.CreateInstance(Vars.GelfServer.GetType(), "127.0.0.1", 12201);
    }
}
