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
        // Parse errors and --help are reported by the default parser, but Value is then null and
        // the mode check below throws a NullReferenceException.
        var result = CommandLine.Parser.Default.ParseArguments<CmdFlags>(args);

        var flags = result.Value;

        // Only server mode checks its arguments; client modes may run without camName or
        // liveOutput.
        if (flags.mode == "server")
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
