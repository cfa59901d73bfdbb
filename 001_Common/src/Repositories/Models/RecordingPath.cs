/*
 * Pairs a path with an environment name and an active flag.
 */
namespace Common.Repositories.Models;

public class RecordingPath
{
    public string Path { get; set; } = null!;

    public bool Active { get; set; }

    public string Env { get; set; } = null!;
}
