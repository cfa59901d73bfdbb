/*
 * Links a company id to a scheme name, which may be null.
 */
namespace Common.Repositories.Models;

public class SchemeCompanyMapping
{
    public int Id { get; set; }

    public string? SchemeName { get; set; }

    public int CompanyId { get; set; }
}
