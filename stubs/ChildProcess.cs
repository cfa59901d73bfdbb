// Stand-in for the maker's ServiceOrchestration library (no registry serves it): written from its
// callers (WorkerBase, Worker, Stream), it runs one child process and reports its standard error.
using System.Diagnostics;

namespace ServiceOrchestration;

public class ChildProcess
{
    readonly string executable, workingDirectory;
    string arguments;
    Process process;

    public ChildProcess(string name, string executable, string arguments, string workingDirectory)
    {
        Name = name;
        this.executable = executable;
        this.arguments = arguments;
        this.workingDirectory = workingDirectory;
    }

    public string Name { get; }

    public int Id => process?.Id ?? 0;

    public event DataReceivedEventHandler onError;

    public void SetArguments(string arguments) => this.arguments = arguments;

    public void Start(bool waitForExit, int timeoutMs)
    {
        process = new Process
        {
            StartInfo = new ProcessStartInfo(executable, arguments ?? "")
            {
                WorkingDirectory = workingDirectory,
                UseShellExecute = false,
                RedirectStandardError = true
            }
        };
        process.ErrorDataReceived += (_, e) => onError?.Invoke(this, e);
        process.Start();
        process.BeginErrorReadLine();
        if (waitForExit) process.WaitForExit(timeoutMs);
    }

    public void Kill()
    {
        try
        {
            if (process != null && !process.HasExited) process.Kill(true);
        }
        catch (InvalidOperationException) { }
    }
}
