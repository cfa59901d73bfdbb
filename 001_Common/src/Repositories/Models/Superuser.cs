namespace Common.Repositories.Models;

public class Superuser
{
    public string Email { get; set; } = null!;
}
