using Common.Repositories.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;

namespace Common.Migrations;

/// <summary>
/// Lets dotnet-ef build the context; the connection string is the first argument after "--".
/// </summary>
public class DesignTimeContextFactory : IDesignTimeDbContextFactory<LorvetixCamStreamsContext>
{
    public LorvetixCamStreamsContext CreateDbContext(string[] args)
    {
        var options = new DbContextOptionsBuilder<LorvetixCamStreamsContext>().UseSqlServer(args.FirstOrDefault());
        return new LorvetixCamStreamsContext(options.Options);
    }
}
