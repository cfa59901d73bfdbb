/*
 * Flattens a center with its district, scheme and company names into one record.
 */
namespace Common.Repositories.Models;

public class VwCenter
{
    public int Id { get; set; }

    public string? CenterName { get; set; }

    public string? District { get; set; }

    public string? SchemeName { get; set; }

    public int? CompanyId { get; set; }

    public string? CompanyName { get; set; }
}
