/*
 * Row listing a camera with its center, company and scheme details. Sort is nullable, so a row may
 * have no order value.
 */
namespace Common.Repositories.Models;

public partial class AllCamerasView
{
    public string CameraId { get; set; }

    public string CameraName { get; set; }

    public string CenterAddress { get; set; }

    public string CenterDistrict { get; set; }

    public int CenterId { get; set; }

    public string CenterName { get; set; }

    public string CompanyAddress { get; set; }

    public int CompanyId { get; set; }

    public string CompanyName { get; set; }

    public string SchemeName { get; set; }

    public int? Sort { get; set; }
}
