/*
 * Describes a streaming server: name, domain, read and write credentials, public and LAN API
 * addresses, stream endpoint, StreamDc value and an active flag, plus its training centers.
 */
using System.Collections.Generic;

namespace Common.Repositories.Models;

public class StreamingServer
{
    public string ServerName { get; set; } = null!;

    public string Domain { get; set; } = null!;

    public string CredsRead { get; set; } = null!;

    public string CredsWrite { get; set; } = null!;

    public bool Active { get; set; }

    public string ApiUrl { get; set; } = null!;

    public string ApiUrlLan { get; set; } = null!;

    public string StreamEndpoint { get; set; } = null!;

    public string StreamDc { get; set; } = null!;

    /// <summary>
    /// This list starts empty but has a setter, so code can replace it wholesale.
    /// </summary>
    public virtual ICollection<TrainingCenter> TrainingCenters { get; set; } = new List<TrainingCenter>();
}
