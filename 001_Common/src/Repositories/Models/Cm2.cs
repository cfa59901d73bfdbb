/*
 * Same shape as Cm, plus LocalIp and a StaticIp flag. StaticIp is a nullable byte here, unlike the
 * bool? used on Camera.
 */
namespace Common.Repositories.Models;

public partial class Cm2
{
    public int Sr { get; set; }

    public string CodeNew { get; set; }

    public byte? CentreId { get; set; }

    public string Mac { get; set; }

    public string RtspUrl { get; set; }

    public string LocalIp { get; set; }

    public byte? StaticIp { get; set; }

    public string ReferenceName { get; set; }
}
