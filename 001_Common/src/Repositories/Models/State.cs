namespace Common.Repositories.Models;

/// <summary>
/// A state in a Job's history; nothing reads its members.
/// </summary>
public class State
{
}
