/*
 * Permission row that links an email address to a typed value.
 */
namespace Common.Repositories.Models;

public partial class AccessPermission
{
    public int Id { get; set; }
    public string Email { get; set; }

    public string Type { get; set; }

    public string Value { get; set; }
}
