/*
 * Holds one job: its serialized invocation data, optional arguments, current state id and name,
 * and creation and expiry times, with parameter and state rows as child collections.
 */
using System;
using System.Collections.Generic;

namespace Common.Repositories.Models;

public class Job
{
    public long Id { get; set; }

    public long? StateId { get; set; }

    public string? StateName { get; set; }

    public string InvocationData { get; set; } = null!;

    public string? Arguments { get; set; }

    public DateTime CreatedAt { get; set; }

    public DateTime? ExpireAt { get; set; }

    /// <summary>
    /// This collection is get-only and starts empty, so callers add to it rather than replace it.
    /// </summary>
    public virtual ICollection<JobParameter> JobParameters { get; } = new List<JobParameter>();

    public virtual ICollection<State> States { get; } = new List<State>();
}
