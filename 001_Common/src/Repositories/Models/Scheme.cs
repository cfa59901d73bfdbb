/*
 * Holds a scheme name with an optional sort position.
 */
namespace Common.Repositories.Models;

public class Scheme
{
    public string Name { get; set; } = null!;

    public int? Sort { get; set; }
}
