using CommandLine;
using CamStreamProxy;

public class CmdFlags
{
    [Option("id", Required = false)]
    public string centerUID { get; set; }

    [Option("mode", Required = false, Default = "client")]
    public string mode { get; set; }

    [Option("ffmpeg", Required = false, Default = "ffmpeg.exe")]
    public string ffmpegBinary { get; set; }

    [Option("camName", Required = false)]
    public string camName { get; set; }

    [Option("liveOutput", Required = false)]
    public string outputFolder { get; set; }

    [Option("coolingPeriod", Required = false, Default = 60)]
    public int coolingPeriod { get; set; }
    public static CmdFlags Parse(string[] args)
    {
        // Parse errors and --help are reported by the default parser; Value is then null and the
        // program exits, with code 1 for errors.
        var result = CommandLine.Parser.Default.ParseArguments<CmdFlags>(args);

        var flags = result.Value;
        if (flags == null)
        {
            Environment.ExitCode = result.Errors.IsHelp() || result.Errors.IsVersion() ? 0 : 1;
            return null;
        }

        // Every mode but the two client modes runs as server and checks its arguments; client
        // modes may run without camName or liveOutput.
        if (flags.mode != "client" && flags.mode != "client-memory")
        {
            if (string.IsNullOrEmpty(flags.ffmpegBinary) || string.IsNullOrEmpty(flags.camName) || string.IsNullOrEmpty(flags.outputFolder))
            {
                Logger.Log("SERVER", "Unable to load encoder. Required Parameters wrong");
                throw new Exception("Parameters Null");

            }

        }
        return flags;
    }
}
