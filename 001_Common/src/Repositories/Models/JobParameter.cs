namespace Common.Repositories.Models;

/// <summary>
/// A parameter of a queued Job; nothing reads its members.
/// </summary>
public class JobParameter
{
}
