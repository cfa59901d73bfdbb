using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace Common.Migrations
{
    /// <inheritdoc />
    public partial class initial : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Tables are dropped in this order so that, on SQL Server, each table goes before any
            // table it may hold a foreign key to; a table still referenced by a foreign key cannot
            // be dropped.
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

            // Cameras go only after both recording tables are gone.
            migrationBuilder.DropTable(
                name: "cameras");

            migrationBuilder.DropTable(
                name: "training-centers");

            // Companies go last, after the scheme mapping and the users tables.
            migrationBuilder.DropTable(
                name: "companies");
        }
    }
}
