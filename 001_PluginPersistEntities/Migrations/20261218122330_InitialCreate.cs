/*
 * Builds the SQLite schema for appliances, disks, file shares, LUNs, pools, volumes, LUN partners
 * and partitions, and Down removes it again. Up first creates the six tables that reference no
 * other table. It then creates LunPartner and Partition, whose foreign keys need Lun, Disks and
 * Pool to exist already, and adds the indexes last. Enums and booleans are stored as INTEGER and
 * text keys as TEXT.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace PluginPersist.Entities.Migrations
{
    /// <inheritdoc />
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Appliance is keyed by a text Id that must be given; Capacity is a required 64-bit
            // integer, while the other columns may be null.
            migrationBuilder.CreateTable(
                name: "Appliance",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Ip = table.Column<string>(type: "TEXT", nullable: true),
                    Version = table.Column<string>(type: "TEXT", nullable: true),
                    NodeName = table.Column<string>(type: "TEXT", nullable: true),
                    SShPublicKey = table.Column<string>(type: "TEXT", nullable: true),
                    Capacity = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Appliance", x => x.Id);
                });

            // Disks keeps MediaType as a nullable enum number, so a disk can have no media type,
            // while SizeBytes and IsHotSpare are required; SQLite holds the bool as INTEGER 0 or
            // 1.
            migrationBuilder.CreateTable(
                name: "Disks",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Serial = table.Column<string>(type: "TEXT", nullable: true),
                    SlotNumber = table.Column<string>(type: "TEXT", nullable: true),
                    BusProtocol = table.Column<string>(type: "TEXT", nullable: true),
                    MediaType = table.Column<int>(type: "INTEGER", nullable: true),
                    SizeBytes = table.Column<long>(type: "INTEGER", nullable: false),
                    IsHotSpare = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Disks", x => x.Id);
                });

            // FileShare and Lun store their Type and State enums as required integers; ShareUid is
            // a separate column from the text primary key Id.
            migrationBuilder.CreateTable(
                name: "FileShare",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    ShareUid = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Type = table.Column<int>(type: "INTEGER", nullable: false),
                    State = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FileShare", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Lun",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Target = table.Column<string>(type: "TEXT", nullable: true),
                    SerialId = table.Column<string>(type: "TEXT", nullable: true),
                    Type = table.Column<int>(type: "INTEGER", nullable: false),
                    State = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Lun", x => x.Id);
                });

            // Pool and Volume alone use an integer key that SQLite assigns through AUTOINCREMENT,
            // so inserts leave Id unset and a deleted row's Id is not handed out again.
            migrationBuilder.CreateTable(
                name: "Pool",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Uuid = table.Column<string>(type: "TEXT", nullable: true),
                    FriendlyName = table.Column<string>(type: "TEXT", nullable: true),
                    Type = table.Column<int>(type: "INTEGER", nullable: false),
                    LimitedSupport = table.Column<bool>(type: "INTEGER", nullable: false),
                    LimitForPoolCapacityUtilization = table.Column<bool>(type: "INTEGER", nullable: false),
                    Version = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Pool", x => x.Id);
                });

            // Volume.Pool is a plain text column with no foreign key to Pool, whose key is an
            // integer, so deleting a pool leaves volumes naming it untouched.
            migrationBuilder.CreateTable(
                name: "Volume",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Uuid = table.Column<string>(type: "TEXT", nullable: true),
                    Pool = table.Column<string>(type: "TEXT", nullable: true),
                    MountPoint = table.Column<string>(type: "TEXT", nullable: true),
                    IsStandard = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsRaw = table.Column<bool>(type: "INTEGER", nullable: false),
                    LimitedSupport = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Volume", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "LunPartner",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Target = table.Column<string>(type: "TEXT", nullable: true),
                    ApplianceIp = table.Column<string>(type: "TEXT", nullable: true),
                    NodeId = table.Column<string>(type: "TEXT", nullable: true),
                    LunId = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LunPartner", x => x.Id);
                    // Deleting a Lun row cascades to its LunPartner rows; LunId is nullable, so a
                    // partner with no LunId belongs to no LUN and is not removed by LUN deletes.
                    table.ForeignKey(
                        name: "FK_LunPartner_Lun_LunId",
                        column: x => x.LunId,
                        principalTable: "Lun",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Partition links a disk to a pool: PoolId is required and matches Pool's integer key,
            // while DiskId is optional text matching Disks.Id.
            migrationBuilder.CreateTable(
                name: "Partition",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    PoolId = table.Column<int>(type: "INTEGER", nullable: false),
                    DiskId = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Partition", x => x.Id);
                    // No onDelete is given for the disk link, so the database's default NO ACTION
                    // rule applies. While foreign keys are enforced, deleting a disk that a
                    // partition still references is rejected instead of cascading.
                    table.ForeignKey(
                        name: "FK_Partition_Disks_DiskId",
                        column: x => x.DiskId,
                        principalTable: "Disks",
                        principalColumn: "Id");
                    // Deleting a pool, by contrast, removes its partitions with it.
                    table.ForeignKey(
                        name: "FK_Partition_Pool_PoolId",
                        column: x => x.PoolId,
                        principalTable: "Pool",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // No two LUNs may share the same Name and Target pair; the same name under a different
            // target is allowed.
            migrationBuilder.CreateIndex(
                name: "IX_Lun_Name_Target",
                table: "Lun",
                columns: new[] { "Name", "Target" },
                unique: true);

            // Indexes the foreign key so that finding a LUN's partners, and the cascade on a Lun
            // delete, need not scan LunPartner.
            migrationBuilder.CreateIndex(
                name: "IX_LunPartner_LunId",
                table: "LunPartner",
                column: "LunId");

            // Allows at most one partition per disk and pool pair; SQLite treats NULLs as distinct
            // in unique indexes, so rows with a null DiskId are not limited by this index.
            migrationBuilder.CreateIndex(
                name: "IX_Partition_DiskId_PoolId",
                table: "Partition",
                columns: new[] { "DiskId", "PoolId" },
                unique: true);

            // The unique index above begins with DiskId, so it cannot serve lookups by PoolId
            // alone; this separate index covers the pool side of the foreign key.
            migrationBuilder.CreateIndex(
                name: "IX_Partition_PoolId",
                table: "Partition",
                column: "PoolId");

            // Pool and Volume names are unique, though the columns allow null, and SQLite lets
            // several null names coexist.
            migrationBuilder.CreateIndex(
                name: "IX_Pool_Name",
                table: "Pool",
                column: "Name",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Volume_Name",
                table: "Volume",
                column: "Name",
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "Appliance");

            migrationBuilder.DropTable(
                name: "FileShare");

            // LunPartner and Partition are dropped before Lun, Disks and Pool below; dropping a
            // principal first would leave their foreign keys pointing at a missing table.
            migrationBuilder.DropTable(
                name: "LunPartner");

            migrationBuilder.DropTable(
                name: "Partition");

            migrationBuilder.DropTable(
                name: "Volume");

            migrationBuilder.DropTable(
                name: "Lun");

            migrationBuilder.DropTable(
                name: "Disks");

            migrationBuilder.DropTable(
                name: "Pool");
        }
    }
}
