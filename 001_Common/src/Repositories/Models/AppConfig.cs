/*
 * Configuration entry addressed by category and key, holding a string value.
 */
namespace Common.Repositories.Models;

public partial class AppConfig
{
    public string Category { get; set; }

    public string Key { get; set; }

    public string Value { get; set; }
}
