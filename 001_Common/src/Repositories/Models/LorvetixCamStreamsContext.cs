using Microsoft.EntityFrameworkCore;

namespace Common.Repositories.Models;

public partial class LorvetixCamStreamsContext : DbContext
{
    public LorvetixCamStreamsContext(DbContextOptions<LorvetixCamStreamsContext> options)
        : base(options)
    {
    }

    public virtual DbSet<AccessPermission> AccessPermissions { get; set; }

    public virtual DbSet<AppConfig> AppConfigs { get; set; }

    public virtual DbSet<ArchivedCam> ArchivedCams { get; set; }

    public virtual DbSet<ArchivedCamRecording> ArchivedCamRecordings { get; set; }

    public virtual DbSet<Camera> Cameras { get; set; }

    public virtual DbSet<Company> Companies { get; set; }

    public virtual DbSet<RecordingPath> RecordingPaths { get; set; }

    public virtual DbSet<Scheme> Schemes { get; set; }

    public virtual DbSet<SchemeCompanyMapping> SchemeCompanyMappings { get; set; }

    public virtual DbSet<StreamingServer> StreamingServers { get; set; }

    public virtual DbSet<Superuser> Superusers { get; set; }

    public virtual DbSet<TrainingCenter> TrainingCenters { get; set; }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<AccessPermission>().ToTable("access-permissions");
        modelBuilder.Entity<AppConfig>().HasKey(e => new { e.Category, e.Key });
        modelBuilder.Entity<ArchivedCam>().HasKey(e => new { e.CameraId, e.TrainingCenterId });
        modelBuilder.Entity<ArchivedCamRecording>(entity =>
        {
            entity.ToTable("archived_cam_recordings");
            entity.HasKey(e => new { e.CenterId, e.CameraId, e.RecFolder });
        });
        modelBuilder.Entity<CamRecording>(entity =>
        {
            entity.ToTable("cam-recordings");
            entity.HasKey(e => new { e.CameraId, e.RecordingPath });
        });
        modelBuilder.Entity<Camera>().ToTable("cameras");
        modelBuilder.Entity<Company>().ToTable("companies");
        modelBuilder.Entity<RecordingPath>().HasKey(e => e.Path);
        modelBuilder.Entity<Scheme>(entity =>
        {
            entity.ToTable("schemes");
            entity.HasKey(e => e.Name);
        });
        modelBuilder.Entity<SchemeCompanyMapping>().ToTable("scheme_company_mapping");
        modelBuilder.Entity<StreamingServer>().HasKey(e => e.ServerName);
        modelBuilder.Entity<Superuser>(entity =>
        {
            entity.ToTable("superusers");
            entity.HasKey(e => e.Email);
        });
        modelBuilder.Entity<TrainingCenter>(entity =>
        {
            entity.ToTable("training-centers");
            entity.HasOne(e => e.StreamServerNavigation).WithMany(s => s.TrainingCenters)
                .HasForeignKey(e => e.StreamServer).HasPrincipalKey(s => s.ServerName);
        });
    }
}
