// Browses the seeded in-memory data as one user: what the user may see, and the camera's recordings.
using Common;
using Common.Repositories.Models;

var db = new DatabaseAccess();
var root = Directory.CreateTempSubdirectory().FullName;
var day = Directory.CreateDirectory(Path.Combine(root, "1", "demo-test-cam-01", "2024-05-01")).FullName;
File.WriteAllText(Path.Combine(day, "2024-05-01-080000.mp4"), "");
File.WriteAllText(Path.Combine(day, "2024-05-01-093000.mp4"), "");

db.Context.Companies.Add(new Company { Id = 1, Name = "Demo Company", Address = "Main Road" });
db.Context.Schemes.Add(new Scheme { Name = "demo-scheme", Sort = 1 });
db.Context.SchemeCompanyMappings.Add(new SchemeCompanyMapping { SchemeName = "demo-scheme", CompanyId = 1 });
db.Context.AccessPermissions.Add(new AccessPermission { Email = "viewer@mail.example", Type = "scheme", Value = "demo-scheme" });
db.Context.RecordingPaths.Add(new RecordingPath { Path = root, Active = true, Env = "prod" });
db.Context.SaveChanges();
db.SetUserContext("viewer@mail.example");

var gallery = new GalleryService(db);
foreach (var scheme in db.GetSchemes())
{
    Console.WriteLine($"Scheme: {scheme.Name}");
    foreach (var company in db.GetCompanies(scheme.Name))
    {
        Console.WriteLine($"  Company: {company.Name}, districts: [{string.Join(", ", db.GetDistricts(company.Id))}]");
        foreach (var centre in db.GetTrainingCenters(scheme.Name, company.Id, null))
        {
            Console.WriteLine($"    Centre: {centre.CenterName}");
            foreach (var camera in db.GetCameras(centre.Id))
            {
                Console.WriteLine($"      Camera: {camera.Id}, within its hours now: {camera.ValidTime()}");
                foreach (var recordingDay in gallery.GetRecordingDays(camera.Id, centre.Id))
                {
                    Console.WriteLine($"        Day: {recordingDay.Name}");
                    foreach (var recording in gallery.GetRecordings(camera.Id, recordingDay.Name, centre.Id))
                        Console.WriteLine($"          {recording.Name}");
                }
            }
        }
    }
}
Directory.Delete(root, true);
