/*
 * Creates the gateway schema and its four tables (config, inbox_messages, outbox_messages and
 * routes) to match the model that GatewayDbContext builds, and Down drops those tables again. No
 * table has a foreign key, so neither method depends on the order of its steps.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace CYRIBEX.TransitAgent.Gateway.Database.Migrations
{
    /// <inheritdoc />
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Creates the schema only if it does not exist yet; every later call names the schema
            // explicitly.
            migrationBuilder.EnsureSchema(
                name: "gateway");

            migrationBuilder.CreateTable(
                name: "config",
                schema: "gateway",
                columns: table => new
                {
                    Key = table.Column<string>(type: "text", nullable: false),
                    Value = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // Config entries are keyed by their text Key, so each key occurs once; Value
                    // may be null.
                    table.PrimaryKey("PK_config", x => x.Key);
                });

            // Inbox and outbox rows have the same shape: a generated id, the message's ExternalId,
            // the AdapterId it belongs to and the raw Content bytes.
            migrationBuilder.CreateTable(
                name: "inbox_messages",
                schema: "gateway",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ExternalId = table.Column<string>(type: "text", nullable: false),
                    AdapterId = table.Column<int>(type: "integer", nullable: false),
                    Content = table.Column<byte[]>(type: "bytea", nullable: false)
                },
                constraints: table =>
                {
                    // Id is an IDENTITY BY DEFAULT column, so the database supplies it unless an
                    // insert gives one explicitly. ExternalId and AdapterId have no unique
                    // constraint, so the same external id can be stored more than once.
                    table.PrimaryKey("PK_inbox_messages", x => x.Id);
                });

            // Same layout as inbox_messages. UnitOfWork counts these rows to report the queue
            // size.
            migrationBuilder.CreateTable(
                name: "outbox_messages",
                schema: "gateway",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ExternalId = table.Column<string>(type: "text", nullable: false),
                    AdapterId = table.Column<int>(type: "integer", nullable: false),
                    Content = table.Column<byte[]>(type: "bytea", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_outbox_messages", x => x.Id);
                });

            // One row per adapter: AdapterId is the key and is not generated, matching the
            // DatabaseGenerated(None) attribute on RouteEntity.
            migrationBuilder.CreateTable(
                name: "routes",
                schema: "gateway",
                columns: table => new
                {
                    AdapterId = table.Column<int>(type: "integer", nullable: false),
                    Title = table.Column<string>(type: "text", nullable: false),
                    EnTitle = table.Column<string>(type: "text", nullable: false),
                    Address = table.Column<string>(type: "text", nullable: false),
                    ConfigurationPort = table.Column<string>(type: "text", nullable: false),
                    ExchangePort = table.Column<string>(type: "text", nullable: false),
                    IsConfigured = table.Column<bool>(type: "boolean", nullable: false),
                    UpdateDateUtc = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    // Every column except UpdateDateUtc is text, integer or boolean and non-null,
                    // matching the string.Empty defaults on the entity; UpdateDateUtc is stored as
                    // timestamp with time zone.
                    table.PrimaryKey("PK_routes", x => x.AdapterId);
                });

            migrationBuilder.CreateIndex(
                name: "IX_config_Key",
                schema: "gateway",
                table: "config",
                column: "Key");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drops the four tables and their data. The gateway schema and its migrations history
            // table stay in place.
            migrationBuilder.DropTable(
                name: "config",
                schema: "gateway");

            migrationBuilder.DropTable(
                name: "inbox_messages",
                schema: "gateway");

            migrationBuilder.DropTable(
                name: "outbox_messages",
                schema: "gateway");

            migrationBuilder.DropTable(
                name: "routes",
                schema: "gateway");
        }
    }
}
