/*
 * Describes a training center with contact details, district, slug, proxy last-online time,
 * remarks and Fy value, linked to an optional company and streaming server and holding its cameras
 * and archived recordings.
 */
using System;
using System.Collections.Generic;

namespace Common.Repositories.Models;

public class TrainingCenter
{
    public int Id { get; set; }

    public string? CenterId { get; set; }

    /// <summary>
    /// CompanyId and Company are both nullable, so a center can exist with no company.
    /// </summary>
    public int? CompanyId { get; set; }

    public string? CenterName { get; set; }

    public string? Address { get; set; }

    public string? Email { get; set; }

    public string? Phone { get; set; }

    public string? District { get; set; }

    public string? Uid { get; set; }

    public DateTime? ProxyLastOnline { get; set; }

    public string? Slug { get; set; }

    /// <summary>
    /// StreamServer is a plain string kept beside StreamServerNavigation; nothing in this class
    /// keeps the two in step.
    /// </summary>
    public string? StreamServer { get; set; }

    public string? AdditionalRemarks { get; set; }

    public string? Fy { get; set; }

    public virtual ICollection<ArchivedCamRecording> ArchivedCamRecordings { get; set; } = new List<ArchivedCamRecording>();

    public virtual ICollection<Camera> Cameras { get; set; } = new List<Camera>();

    public virtual Company? Company { get; set; }

    public virtual StreamingServer? StreamServerNavigation { get; set; }
}
