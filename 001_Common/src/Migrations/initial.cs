/*
 * Builds the initial database schema for LorvetixCamStreamsContext as an EF Core migration: eleven
 * tables for companies, training centers, cameras and their recordings, users and permissions,
 * schemes, and remote commands. Up creates each table with its primary key and foreign keys, and
 * Down drops the same tables in the opposite order so that no table is dropped while another still
 * references it. The migrations tooling runs Up once and records the migration id in its history
 * table, and Down reverses Up completely.
 */
using Common.Repositories.Models;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace Common.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(LorvetixCamStreamsContext))]
    [Migration("20240101000000_initial")]
    public partial class initial : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Created in the reverse of Down's order, so each table exists before any foreign key
            // to it.
            migrationBuilder.CreateTable(
                name: "companies",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false).Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(nullable: true),
                    Address = table.Column<string>(nullable: true)
                },
                constraints: table => table.PrimaryKey("PK_companies", x => x.Id));

            // Parent for cameras and archived recordings. CompanyId is nullable, so a center can
            // exist without a company. The Identity annotation "1, 1" means seed 1 and step 1, so
            // the first center gets Id 1 and the next gets 2.
            migrationBuilder.CreateTable(
                name: "training-centers",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false).Annotation("SqlServer:Identity", "1, 1"),
                    CenterId = table.Column<string>(nullable: true),
                    CompanyId = table.Column<int>(nullable: true),
                    CenterName = table.Column<string>(nullable: true),
                    Address = table.Column<string>(nullable: true),
                    Email = table.Column<string>(nullable: true),
                    Phone = table.Column<string>(nullable: true),
                    District = table.Column<string>(nullable: true),
                    Uid = table.Column<string>(nullable: true),
                    ProxyLastOnline = table.Column<DateTime>(nullable: true),
                    Slug = table.Column<string>(nullable: true),
                    StreamServer = table.Column<string>(nullable: true),
                    AdditionalRemarks = table.Column<string>(nullable: true),
                    Fy = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_training-centers", x => x.Id);
                    // No onDelete is given, so the EF default of no action applies. Deleting a
                    // company that still has centers is rejected by the database rather than
                    // cascading.
                    table.ForeignKey("FK_training-centers_companies_CompanyId", x => x.CompanyId, "companies", "Id");
                });

            // The camera Id is a string with no identity annotation, so the application must
            // supply it on insert. A duplicate Id fails on the primary key.
            migrationBuilder.CreateTable(
                name: "cameras",
                columns: table => new
                {
                    Id = table.Column<string>(maxLength: 450, nullable: false),
                    TrainingCenterId = table.Column<int>(nullable: true),
                    Name = table.Column<string>(nullable: true),
                    IpAddress = table.Column<string>(nullable: true),
                    Location = table.Column<string>(nullable: true),
                    Sn = table.Column<string>(nullable: true),
                    Code = table.Column<string>(nullable: true),
                    Image = table.Column<string>(nullable: true),
                    Tags = table.Column<string>(nullable: true),
                    Enabled = table.Column<bool>(nullable: false),
                    Mac = table.Column<string>(nullable: true),
                    RtspUrl = table.Column<string>(nullable: true),
                    Holidays = table.Column<string>(nullable: true),
                    StartTime = table.Column<TimeOnly>(nullable: true),
                    EndTime = table.Column<TimeOnly>(nullable: true),
                    ForceStart = table.Column<bool>(nullable: true),
                    PublicStream = table.Column<string>(nullable: true),
                    StaticIp = table.Column<bool>(nullable: true),
                    LanIp = table.Column<string>(nullable: true),
                    PublishUrl = table.Column<string>(nullable: true),
                    EzvizCloud = table.Column<bool>(nullable: true),
                    EzvizUrl = table.Column<string>(nullable: true),
                    LanMac = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_cameras", x => x.Id);
                    // The reference is nullable, so a camera may belong to no center. A center
                    // that still has cameras cannot be deleted under the default no-action rule.
                    table.ForeignKey("FK_cameras_training-centers_TrainingCenterId", x => x.TrainingCenterId, "training-centers", "Id");
                });

            // Users link to a company through an optional CompanyId. Email has no unique
            // constraint here, so two rows may share an address.
            migrationBuilder.CreateTable(
                name: "users",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false).Annotation("SqlServer:Identity", "1, 1"),
                    Email = table.Column<string>(nullable: true),
                    CompanyId = table.Column<int>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_users", x => x.Id);
                    table.ForeignKey("FK_users_companies_CompanyId", x => x.CompanyId, "companies", "Id");
                });

            // Keyed by email alone, with no foreign key to users. An address can be a superuser
            // without a users row, and adding the same address twice fails on the primary key.
            migrationBuilder.CreateTable(
                name: "superusers",
                columns: table => new
                {
                    Email = table.Column<string>(maxLength: 450, nullable: false)
                },
                constraints: table => table.PrimaryKey("PK_superusers", x => x.Email));

            // Schemes use their name as the key, with a length cap so it can serve as one. Sort is
            // nullable, so some rows may have no order value.
            migrationBuilder.CreateTable(
                name: "schemes",
                columns: table => new
                {
                    Name = table.Column<string>(maxLength: 450, nullable: false),
                    Sort = table.Column<int>(nullable: true)
                },
                constraints: table => table.PrimaryKey("PK_schemes", x => x.Name));

            // CompanyId is required and checked against companies. SchemeName is a plain nullable
            // string with no foreign key, so the database does not ensure it matches a row in
            // schemes.
            migrationBuilder.CreateTable(
                name: "scheme_company_mapping",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false).Annotation("SqlServer:Identity", "1, 1"),
                    SchemeName = table.Column<string>(nullable: true),
                    CompanyId = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_scheme_company_mapping", x => x.Id);
                    table.ForeignKey("FK_scheme_company_mapping_companies_CompanyId", x => x.CompanyId, "companies", "Id");
                });

            // Commands are keyed by CmdName. Every other column except Sort is required, and Sort
            // is a byte, which limits it to the range 0 to 255.
            migrationBuilder.CreateTable(
                name: "remote_commands",
                columns: table => new
                {
                    CmdName = table.Column<string>(maxLength: 450, nullable: false),
                    Command = table.Column<string>(nullable: false),
                    DisplayName = table.Column<string>(nullable: false),
                    Sort = table.Column<byte>(nullable: true),
                    CommandMode = table.Column<string>(nullable: false),
                    AccessGroup = table.Column<string>(nullable: false)
                },
                constraints: table => table.PrimaryKey("PK_remote_commands", x => x.CmdName));

            // Has no surrogate Id. The composite key lets one camera own many recording paths but
            // rejects the same camera and path pair twice.
            migrationBuilder.CreateTable(
                name: "cam-recordings",
                columns: table => new
                {
                    CameraId = table.Column<string>(maxLength: 450, nullable: false),
                    RecordingPath = table.Column<string>(maxLength: 450, nullable: false)
                },
                constraints: table =>
                {
                    // Both key parts are length-capped string columns, so each path is limited to
                    // 450 characters.
                    table.PrimaryKey("PK_cam-recordings", x => new { x.CameraId, x.RecordingPath });
                    table.ForeignKey("FK_cam-recordings_cameras_CameraId", x => x.CameraId, "cameras", "Id");
                });

            // The key is the triple of center, camera and folder. For example, center 3, camera
            // "a" and folder "x" can be stored only once, but the same camera and folder under
            // center 4 is a separate row.
            migrationBuilder.CreateTable(
                name: "archived_cam_recordings",
                columns: table => new
                {
                    CenterId = table.Column<int>(nullable: false),
                    CameraId = table.Column<string>(maxLength: 450, nullable: false),
                    RecFolder = table.Column<string>(maxLength: 450, nullable: false),
                    CamName = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_archived_cam_recordings", x => new { x.CenterId, x.CameraId, x.RecFolder });
                    // Two foreign keys apply: CameraId must match cameras.Id and CenterId must
                    // match training-centers.Id. The schema does not check that the camera
                    // actually belongs to that center.
                    table.ForeignKey("FK_archived_cam_recordings_cameras_CameraId", x => x.CameraId, "cameras", "Id");
                    table.ForeignKey("FK_archived_cam_recordings_training-centers_CenterId", x => x.CenterId, "training-centers", "Id");
                });

            // A standalone table with no foreign keys. Email, Type and Value are free nullable
            // strings, and nothing stops duplicate rows.
            migrationBuilder.CreateTable(
                name: "access-permissions",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false).Annotation("SqlServer:Identity", "1, 1"),
                    Email = table.Column<string>(nullable: true),
                    Type = table.Column<string>(nullable: true),
                    Value = table.Column<string>(nullable: true)
                },
                constraints: table => table.PrimaryKey("PK_access-permissions", x => x.Id));
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Child tables go first. Those with foreign keys are dropped before the tables they
            // reference, because under the no-action rule a parent table cannot be dropped while a
            // constraint still points at it.
            migrationBuilder.DropTable(
                name: "access-permissions");

            migrationBuilder.DropTable(
                name: "archived_cam_recordings");

            migrationBuilder.DropTable(
                name: "cam-recordings");

            migrationBuilder.DropTable(
                name: "remote_commands");

            migrationBuilder.DropTable(
                name: "scheme_company_mapping");

            migrationBuilder.DropTable(
                name: "schemes");

            migrationBuilder.DropTable(
                name: "superusers");

            migrationBuilder.DropTable(
                name: "users");

            // Cameras can only be dropped after both recording tables are gone, because each of
            // those has a foreign key into cameras.
            migrationBuilder.DropTable(
                name: "cameras");

            migrationBuilder.DropTable(
                name: "training-centers");

            // Companies is dropped last, since centers, users and scheme mappings all reference
            // it.
            migrationBuilder.DropTable(
                name: "companies");
        }
    }
}
