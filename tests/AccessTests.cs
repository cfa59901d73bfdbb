using Common;
using Common.Repositories.Models;
using Microsoft.EntityFrameworkCore;

namespace Tests;

public class AccessTests
{
    /// <summary>
    /// Two schemes ("skills" and "test-pilot"), each with a company, a centre and a camera, plus
    /// an archived camera in the skills centre.
    /// </summary>
    static DatabaseAccess Seed()
    {
        var db = new DatabaseAccess();
        var ctx = db.Context;
        ctx.Companies.AddRange(new Company { Id = 10, Name = "Skills Co" }, new Company { Id = 20, Name = "Pilot Co" });
        ctx.Schemes.AddRange(new Scheme { Name = "skills", Sort = 1 }, new Scheme { Name = "test-pilot", Sort = 2 });
        ctx.SchemeCompanyMappings.AddRange(new SchemeCompanyMapping { SchemeName = "skills", CompanyId = 10 }, new SchemeCompanyMapping { SchemeName = "test-pilot", CompanyId = 20 });
        ctx.TrainingCenters.AddRange(
            new TrainingCenter { Id = 11, CompanyId = 10, CenterName = "North", District = "D1", Uid = "U11" },
            new TrainingCenter { Id = 21, CompanyId = 20, CenterName = "South", District = "D2", Uid = "U21" });
        ctx.Cameras.AddRange(
            new Camera { Id = "cam-11", Name = "Cam 11", TrainingCenterId = 11, Enabled = true },
            new Camera { Id = "cam-21", Name = "Cam 21", TrainingCenterId = 21, Enabled = true });
        ctx.ArchivedCams.Add(new ArchivedCam { CameraId = "old-11", CamName = "Old 11", TrainingCenterId = 11 });
        ctx.SaveChanges();
        return db;
    }

    static void Permit(DatabaseAccess db, string email, string type, string value)
    {
        db.Context.AccessPermissions.Add(new AccessPermission { Email = email, Type = type, Value = value });
        db.Context.SaveChanges();
    }

    [Fact]
    public void SuperuserSeesEverySchemeAndCamera()
    {
        var db = Seed();
        db.Context.Superusers.Add(new Superuser { Email = "boss@mail.example" });
        db.Context.SaveChanges();
        db.SetUserContext("BOSS@mail.example");

        Assert.Equal(new[] { "skills", "test-pilot" }, db.GetSchemes().Select(m => m.Name));
        Assert.Equal("cam-21", db.GetCameraById("cam-21").Id);
        Assert.Equal(2, db.GetAllCamerasView().Count);
    }

    [Fact]
    public void SchemePermissionReachesItsCompaniesCentresAndCameras()
    {
        var db = Seed();
        Permit(db, "user@mail.example", "scheme", "skills");
        db.SetUserContext("user@mail.example");

        Assert.Equal(new[] { "skills" }, db.GetSchemes().Select(m => m.Name));
        Assert.Equal(new[] { "Skills Co" }, db.GetCompanies("skills").Select(m => m.Name));
        Assert.Empty(db.GetCompanies("test-pilot"));
        Assert.Equal(new[] { "D1" }, db.GetDistricts(10));
        Assert.Equal(new[] { 11 }, db.GetTrainingCenters("skills", 0, null).Select(m => m.Id));
        Assert.Empty(db.GetTrainingCenters("test-pilot", 20, null));
        Assert.Equal(new[] { "cam-11", "old-11" }, db.GetCameras(11).Select(m => m.Id));
        Assert.Equal("archived", db.GetCameras(11).Last().Tags);
        Assert.Empty(db.GetCameras(21));
        Assert.Equal("cam-11", db.GetCameraById("cam-11").Id);
        Assert.Null(db.GetCameraById("cam-21").Id);
        Assert.Equal(new[] { "cam-11" }, db.GetAllCamerasView().Select(m => m.CameraId));
        Assert.Equal("North", db.GetTrainingCenterFromCamera("cam-11").CenterName);
        Assert.Equal(3, db.AllCameras().Count);
    }

    [Fact]
    public void CompanyOrCentrePermissionReachesJustThat()
    {
        var db = Seed();
        Permit(db, "company@mail.example", "company", "10");
        Permit(db, "centre@mail.example", "center", "21");

        db.SetUserContext("company@mail.example");
        Assert.Equal(new[] { 11 }, db.GetTrainingCenters("", 10, "D1").Select(m => m.Id));
        Assert.Empty(db.GetTrainingCenters("", 20, "D2"));
        Assert.Equal(new[] { "cam-11", "old-11" }, db.GetCameras(11).Select(m => m.Id));

        db.SetUserContext("centre@mail.example");
        Assert.Equal(new[] { "test-pilot" }, db.GetSchemes().Select(m => m.Name));
        Assert.Equal(new[] { "cam-21" }, db.GetCameras(21).Select(m => m.Id));
        Assert.Empty(db.GetCameras(11));
    }

    [Fact]
    public void TestSchemesAreHiddenButFromTheTwoNamedAccounts()
    {
        var db = Seed();
        Permit(db, "user@mail.example", "scheme", "test-pilot");
        Permit(db, "owner@mail.example", "scheme", "test-pilot");

        db.SetUserContext("user@mail.example");
        Assert.Empty(db.GetSchemes());

        db.SetUserContext("owner@mail.example");
        Assert.Equal(new[] { "test-pilot" }, db.GetSchemes().Select(m => m.Name));
    }

    [Fact]
    public void UserWithoutPermissionsGetsNothing()
    {
        var db = Seed();
        db.SetUserContext("nobody@mail.example");

        Assert.Empty(db.GetSchemes());
        Assert.Empty(db.GetCompanies("skills"));
        Assert.Empty(db.GetTrainingCenters("skills", 10, null));
        Assert.Empty(db.GetAllCamerasView());
        Assert.Null(db.GetCameraById("cam-11").Id);
    }

    [Fact]
    public void ProxyHealthIsRecordedOnTheCentreWithThatUid()
    {
        var db = new DatabaseAccess();
        var centre = db.Context.TrainingCenters.Single(m => m.Uid == "AABBCCDDEEFF");
        centre.ProxyLastOnline = new DateTime(2020, 1, 1);
        db.Context.SaveChanges();

        db.PostStreamProxyHealth("UNKNOWN");
        Assert.Equal(new DateTime(2020, 1, 1), db.Context.TrainingCenters.AsNoTracking().Single(m => m.Id == centre.Id).ProxyLastOnline);

        db.PostStreamProxyHealth("AABBCCDDEEFF");
        Assert.True(db.Context.TrainingCenters.AsNoTracking().Single(m => m.Id == centre.Id).ProxyLastOnline > DateTime.Now.AddMinutes(-1));
    }
}
