using Common;
using Common.Repositories.Models;

namespace Tests;

public class GalleryTests : IDisposable
{
    readonly string rootA = Directory.CreateTempSubdirectory().FullName;
    readonly string rootB = Directory.CreateTempSubdirectory().FullName;
    readonly DatabaseAccess db = new DatabaseAccess();

    public GalleryTests()
    {
        db.Context.Companies.Add(new Company { Id = 10, Name = "Skills Co" });
        db.Context.Schemes.Add(new Scheme { Name = "skills" });
        db.Context.SchemeCompanyMappings.Add(new SchemeCompanyMapping { SchemeName = "skills", CompanyId = 10 });
        db.Context.TrainingCenters.AddRange(new TrainingCenter { Id = 11, CompanyId = 10 }, new TrainingCenter { Id = 12, CompanyId = 10 });
        db.Context.Cameras.Add(new Camera { Id = "cam-11", TrainingCenterId = 11, Enabled = true });
        db.Context.ArchivedCams.Add(new ArchivedCam { CameraId = "old-11", TrainingCenterId = 11 });
        db.Context.AccessPermissions.Add(new AccessPermission { Email = "user@mail.example", Type = "scheme", Value = "skills" });
        db.Context.RecordingPaths.AddRange(
            new RecordingPath { Path = rootA, Active = true, Env = "prod" },
            new RecordingPath { Path = rootB, Active = true, Env = "prod" },
            new RecordingPath { Path = "/inactive", Active = false, Env = "prod" },
            new RecordingPath { Path = "/staging", Active = true, Env = "dev" });
        db.Context.SaveChanges();
        db.SetUserContext("user@mail.example");
    }

    public void Dispose()
    {
        Directory.Delete(rootA, true);
        Directory.Delete(rootB, true);
    }

    static void Record(string root, string day, params string[] names)
    {
        var dir = Directory.CreateDirectory(Path.Combine(root, "11", "cam-11", day)).FullName;
        foreach (var name in names) File.WriteAllText(Path.Combine(dir, name), root);
    }

    [Fact]
    public void RecordingPathsOnlyForACameraOfThatCentreTheUserMaySee()
    {
        Assert.Equal(new[] { Path.Combine(rootA, "11", "cam-11"), Path.Combine(rootB, "11", "cam-11") }, db.GetRecordingPaths("cam-11", 11));
        Assert.Equal(new[] { Path.Combine(rootA, "11", "old-11"), Path.Combine(rootB, "11", "old-11") }, db.GetRecordingPaths("old-11", 11));
        Assert.Empty(db.GetRecordingPaths("cam-11", 12));
        db.SetUserContext("nobody@mail.example");
        Assert.Empty(db.GetRecordingPaths("cam-11", 11));
    }

    [Fact]
    public void RecordingsAndDaysAreMergedFromAllRootsNewestFirst()
    {
        Record(rootA, "2024-05-01", "2024-05-01-080000.mp4", "2024-05-01-120000.mp4", "notes.mp4", "2024-05-01-090000.txt");
        Record(rootB, "2024-05-01", "2024-05-01-120000.mp4", "2024-05-01-100000.mp4");
        Record(rootB, "2024-05-03");
        Record(rootA, "2024-04-30");
        var gallery = new GalleryService(db);

        var recordings = gallery.GetRecordings("cam-11", "2024-05-01", 11);
        Assert.Equal(new[] { "2024-05-01-120000.mp4", "2024-05-01-100000.mp4", "2024-05-01-080000.mp4" }, recordings.Select(m => m.Name));
        Assert.StartsWith(rootA, recordings[0].FullName);
        Assert.Equal(new[] { "2024-05-03", "2024-05-01", "2024-04-30" }, gallery.GetRecordingDays("cam-11", 11).Select(m => m.Name));
    }
}
