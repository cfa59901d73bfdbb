/*
 * Groups scheme names, company ids and center ids into one object.
 */
namespace Common.Repositories;

public partial class AccessibleObjects
{
    public string[] Schemes { get; set; }
    public int[] Companies { get; set; }
    public int[] Centers { get; set; }
}
