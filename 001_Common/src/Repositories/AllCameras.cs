/*
 * Flat record that joins a camera with its center, company and scheme. Unlike AllCamerasView, it
 * also carries CameraUrl and CameraLocation and names its sort value SchemeSortOrder.
 */
namespace Common.Repositories;

public partial class AllCameras
{
    public string CameraId { get; set; }
    public string CameraName { get; set; }
    public string CameraUrl { get; set; }
    public string CameraLocation { get; set; }
    public int CenterId { get; set; }
    public string CenterName { get; set; }
    public string CenterDistricts { get; set; }
    public string CenterAddress { get; set; }
    public int CompanyId { get; set; }
    public string CompanyName { get; set; }
    public string CompanyAddress { get; set; }
    public string Scheme { get; set; }
    public int? SchemeSortOrder { get; set; }
}
