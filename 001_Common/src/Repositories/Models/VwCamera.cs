/*
 * Flattens one camera with its center, company and scheme details into a single read-only record;
 * CenterId and CompanyId are non-nullable here, unlike TrainingCenter.CompanyId.
 */
namespace Common.Repositories.Models;

public class VwCamera
{
    public string CameraId { get; set; } = null!;

    public string CameraName { get; set; } = null!;

    public string? CameraUrl { get; set; }

    public string? CameraLocation { get; set; }

    public int CenterId { get; set; }

    public string? CenterName { get; set; }

    public string? CenterDistricts { get; set; }

    public string? CenterAddress { get; set; }

    public int CompanyId { get; set; }

    public string? CompanyName { get; set; }

    public string? CompanyAddress { get; set; }

    public string? Scheme { get; set; }

    public int? SchemeSortOrder { get; set; }
}
