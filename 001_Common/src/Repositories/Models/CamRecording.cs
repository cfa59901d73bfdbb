/*
 * Stores a camera's recording path, with a navigation back to that camera.
 */
namespace Common.Repositories.Models;

public partial class CamRecording
{
    public string CameraId { get; set; }

    public string RecordingPath { get; set; }

    public virtual Camera Camera { get; set; }
}
