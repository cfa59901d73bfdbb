/*
 * Holds a keyed integer count and an expiry time that may be null.
 */
using System;

namespace Common.Repositories.Models;

public class Counter
{
    public string Key { get; set; } = null!;

    public int Value { get; set; }

    public DateTime? ExpireAt { get; set; }
}
