/*
 * Holds the camera id, display name and training center id of an archived camera.
 */
namespace Common.Repositories.Models;

public partial class ArchivedCam
{
    public string CameraId { get; set; }

    public int TrainingCenterId { get; set; }

    public string CamName { get; set; }
}
