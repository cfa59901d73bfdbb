using Common.Repositories.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Tests;

public class MigrationTests
{
    static readonly string[] Tables = { "access-permissions", "archived_cam_recordings", "cam-recordings", "remote_commands", "scheme_company_mapping", "schemes", "superusers", "users", "cameras", "training-centers", "companies" };

    [Fact]
    public void InitialCreatesAndDropsTheElevenTables()
    {
        var options = new DbContextOptionsBuilder<LorvetixCamStreamsContext>().UseSqlServer("Server=127.0.0.1");
        using var context = new LorvetixCamStreamsContext(options.Options);
        var migrator = context.GetService<IMigrator>();

        var up = migrator.GenerateScript();
        foreach (var table in Tables)
        {
            Assert.Contains($"CREATE TABLE [{table}]", up);
            Assert.Contains($"CONSTRAINT [PK_{table}] PRIMARY KEY", up);
        }
        Assert.Contains("FOREIGN KEY ([TrainingCenterId]) REFERENCES [training-centers] ([Id])", up);

        var down = migrator.GenerateScript("initial", Migration.InitialDatabase);
        Assert.Equal(Tables.Select(m => $"DROP TABLE [{m}];"), down.Split('\n').Select(m => m.Trim()).Where(m => m.StartsWith("DROP TABLE")));
    }
}
