namespace Common.Repositories.Models;

public partial class Company
{
    public int Id { get; set; }

    public string Name { get; set; }

    public string Address { get; set; }
}
