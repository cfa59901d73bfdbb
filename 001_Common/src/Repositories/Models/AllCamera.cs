/*
 * Row that joins a camera's code, schedule and stream fields with its center and company names. It
 * carries the fields ValidTime reads on Camera: Holidays, StartTime, EndTime, Enabled and
 * ForceStart.
 */
using System;

namespace Common.Repositories.Models;

public partial class AllCamera
{
    public string Id { get; set; }
    public string Code { get; set; }
    public int? TrainingCenterId { get; set; }
    public string CenterName { get; set; }
    public int? CompanyId { get; set; }
    public string Uid { get; set; }
    public string CompanyName { get; set; }
    public string Holidays { get; set; }
    public TimeOnly? StartTime { get; set; }
    public TimeOnly? EndTime { get; set; }
    public bool Enabled { get; set; }
    public bool? ForceStart { get; set; }
    public string PublicStream { get; set; }
}
