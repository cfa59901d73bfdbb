/*
 * Links an archived camera's recording folder to its center and its camera, exposing both as
 * navigation properties.
 */
namespace Common.Repositories.Models;

public partial class ArchivedCamRecording
{
    public int CenterId { get; set; }

    public string CameraId { get; set; }

    public string RecFolder { get; set; }

    public string CamName { get; set; }

    public virtual Camera Camera { get; set; }

    public virtual TrainingCenter Center { get; set; }
}
