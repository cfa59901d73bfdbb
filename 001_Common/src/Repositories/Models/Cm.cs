/*
 * Camera row keyed by Sr. CentreId is a nullable byte, so it only holds values from 0 to 255.
 */
namespace Common.Repositories.Models;

public partial class Cm
{
    public int Sr { get; set; }

    public string CodeNew { get; set; }

    public byte? CentreId { get; set; }

    public string Mac { get; set; }

    public string RtspUrl { get; set; }

    public string ReferenceName { get; set; }
}
