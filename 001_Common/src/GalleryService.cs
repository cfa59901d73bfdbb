namespace Common;

using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Helper class providing access to the recorded videos of cameras
/// </summary>
public class GalleryService
{
    private readonly IDatabaseAccess _databaseAccess;

    /// <summary>
    /// Constructor, receiving the database access used to look up recording paths
    /// </summary>
    /// <param name="databaseAccess"></param>
    public GalleryService(IDatabaseAccess databaseAccess)
    {
        _databaseAccess = databaseAccess;
    }

    /// <summary>
    /// Get recording for any given day for a camera
    /// </summary>
    /// <param name="camId">CameraId of the camera</param>
    /// <param name="date">Date, given in yyyy-MM-dd format</param>
    /// <param name="centerId">CenterId of the training center</param>
    /// <param name="LastDays">Not used.</param>
    public List<FileInfo> GetRecordings(string camId, string date, int centerId, int LastDays = -1)
    {
        // Every path listed for the camera is searched, so a camera recorded under several roots
        // gets results merged from all of them.
        var paths = _databaseAccess.GetRecordingPaths(camId, centerId);
        var recordings = new List<FileInfo>();
        paths.ForEach(path =>
            {
                // A null date searches the root itself, and the pattern then becomes "*.mp4" over
                // every nested folder.
                path = date is not null ? Path.Combine(path, date) : path;
                if (Directory.Exists(path))
                {
                    // Files must start with the date string, so a folder name and file prefix out
                    // of step yield nothing.
                    var files = Directory.GetFiles(path, "" + date + "*.mp4", SearchOption.AllDirectories).Select(m => new FileInfo(m));
                    recordings.AddRange(files);
                }
            }
        );
        // Duplicates across roots collapse by file name, keeping the first path found, newest
        // first by the name's timestamp.
        return recordings.DistinctBy(m => m.Name).OrderByDescending(m => m.ParseFilenameTimeStamp()).ToList();
    }

    /// <summary>
    /// Get all days for which recordings exist for a camera. 
    /// </summary>
    /// <param name="camId">CameraId of the camera</param>
    public List<DirectoryInfo> GetRecordingDays(string camId, int centerId)
    {
        // Day folders are read only one level below each root; missing roots are skipped without
        // error.
        var paths = _databaseAccess.GetRecordingPaths(camId, centerId);
        var days = new List<DirectoryInfo>();
        paths.ForEach(path =>
            {
                if (Directory.Exists(path))
                {
                    var dayFolders = Directory.GetDirectories(path, "*.*", SearchOption.TopDirectoryOnly).Select(m => new DirectoryInfo(m));
                    days.AddRange(dayFolders);
                }
            }
        );
        // The same day folder present under two roots appears once, ordered newest date first.
        return days.DistinctBy(m => m.Name).OrderByDescending(m => m.ParseFilenameTimeStamp()).ToList();
    }
}
