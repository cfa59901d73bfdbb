/*
 * Entity for a camera, linked to its training center and to its current and archived recording
 * entries. ValidTime reads its schedule fields, and Utility.GetIPandPort reads RtspUrl to probe
 * whether the camera is reachable.
 */
using System;
using System.Collections.Generic;

namespace Common.Repositories.Models;

public partial class Camera
{
    public string Id { get; set; }

    public int? TrainingCenterId { get; set; }

    public string Name { get; set; }

    public string IpAddress { get; set; }

    public string Location { get; set; }

    public string Sn { get; set; }

    public string Code { get; set; }

    public string Image { get; set; }

    public string Tags { get; set; }

    public bool Enabled { get; set; }

    public string Mac { get; set; }

    public string RtspUrl { get; set; }

    /// <summary>
    /// Comma-separated weekday names or dd-MM-yyyy dates. ValidTime trims each entry and compares
    /// it in lower case.
    /// </summary>
    public string Holidays { get; set; }

    /// <summary>
    /// ValidTime treats a null value or midnight in either StartTime or EndTime as having no
    /// schedule.
    /// </summary>
    public TimeOnly? StartTime { get; set; }

    public TimeOnly? EndTime { get; set; }

    public bool? ForceStart { get; set; }

    public string PublicStream { get; set; }

    public bool? StaticIp { get; set; }

    public string LanIp { get; set; }

    public string PublishUrl { get; set; }

    public bool? EzvizCloud { get; set; }

    public string EzvizUrl { get; set; }

    public string LanMac { get; set; }

    public virtual ICollection<ArchivedCamRecording> ArchivedCamRecordings { get; set; } = new List<ArchivedCamRecording>();

    public virtual ICollection<CamRecording> CamRecordings { get; set; } = new List<CamRecording>();

    public virtual TrainingCenter TrainingCenter { get; set; }
}
