/*
 * Describes a named command with its text, display label, mode and access group; Sort is a
 * nullable byte, so it runs 0 to 255 or is absent.
 */
namespace Common.Repositories.Models;

public class RemoteCommand
{
    public string CmdName { get; set; } = null!;

    public string Command { get; set; } = null!;

    public string DisplayName { get; set; } = null!;

    public byte? Sort { get; set; }

    public string CommandMode { get; set; } = null!;

    public string AccessGroup { get; set; } = null!;
}
