/*
 * Holds a single integer version number.
 */
using System;

namespace Common.Repositories.Models;

public class Schema
{
    public int Version { get; set; }
}
