/*
 * Counter entry with a string key, a long value and an optional expiry time.
 */
using System;

namespace Common.Repositories.Models;

public partial class AggregatedCounter
{
    public string Key { get; set; }

    public long Value { get; set; }

    public DateTime? ExpireAt { get; set; }
}
