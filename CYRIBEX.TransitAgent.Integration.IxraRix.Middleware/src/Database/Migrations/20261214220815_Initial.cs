/*
 * Creates the adapter's schema and its eight tables, with their keys, foreign keys and indexes,
 * and Down removes them all. Up creates each principal table before any table that points to it,
 * and Down drops dependents before their principals, so neither direction breaks a foreign key.
 * Enum values are text columns, ids are identity columns, and the delete rules match those set in
 * the entity CreateModel methods. EF Core records applied migrations by id, so editing this one
 * changes nothing on a database that already ran it.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.src.Database.Migrations
{
    /// <inheritdoc />
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Creates the schema only if it is missing; every table below names it, matching the
            // Schema override in DataContext.
            migrationBuilder.EnsureSchema(
                name: "ixrarix");

            // Key/value settings stored as text; Key is the primary key, so each setting appears
            // at most once, and Value may be null.
            migrationBuilder.CreateTable(
                name: "config",
                schema: "ixrarix",
                columns: table => new
                {
                    Key = table.Column<string>(type: "text", nullable: false),
                    Value = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_config", x => x.Key);
                });

            // ClientId is an alternate key here because users reference credentials by ClientId,
            // not by Id. It is non-null because the entity marks it Required, and the unique index
            // further down also enforces one row per ClientId.
            migrationBuilder.CreateTable(
                name: "organization_credentials",
                schema: "ixrarix",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ClientId = table.Column<string>(type: "text", nullable: false),
                    ClientSecret = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true),
                    HeadClientId = table.Column<string>(type: "text", nullable: false),
                    CertificateSerialNumber = table.Column<string>(type: "text", nullable: false),
                    AuthMode = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_organization_credentials", x => x.Id);
                    table.UniqueConstraint("AK_organization_credentials_ClientId", x => x.ClientId);
                });

            // Holds reply bodies as non-null bytes together with their message type. It has no
            // foreign keys, since request_messages points to it, so it is created before that
            // table.
            migrationBuilder.CreateTable(
                name: "response_messages",
                schema: "ixrarix",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    MessageType = table.Column<string>(type: "text", nullable: false),
                    Content = table.Column<byte[]>(type: "bytea", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_response_messages", x => x.Id);
                });

            // Each user keeps a hash, access and refresh tokens, and the ClientId of its
            // credentials; all four text columns are non-null, so a user cannot be stored without
            // tokens.
            migrationBuilder.CreateTable(
                name: "users",
                schema: "ixrarix",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Hash = table.Column<string>(type: "text", nullable: false),
                    AccessToken = table.Column<string>(type: "text", nullable: false),
                    RefreshToken = table.Column<string>(type: "text", nullable: false),
                    OrganizationCredentialsClientId = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_users", x => x.Id);
                    // Deleting a credentials row deletes its users by cascade, which in turn
                    // deletes their status_requests and clears UserId on their request_messages.
                    // For example, removing one client with two users removes both users and all
                    // their status requests while keeping their messages.
                    table.ForeignKey(
                        name: "FK_users_organization_credentials_OrganizationCredentialsClien~",
                        column: x => x.OrganizationCredentialsClientId,
                        principalSchema: "ixrarix",
                        principalTable: "organization_credentials",
                        principalColumn: "ClientId",
                        onDelete: ReferentialAction.Cascade);
                });

            // UserId, ResponseId and Content are nullable, so a message can exist before it has a
            // user, a reply or a body; DocumentNumber, MessageType and Status are required.
            migrationBuilder.CreateTable(
                name: "request_messages",
                schema: "ixrarix",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    UserId = table.Column<int>(type: "integer", nullable: true),
                    ResponseId = table.Column<long>(type: "bigint", nullable: true),
                    DocumentNumber = table.Column<string>(type: "text", nullable: false),
                    MessageType = table.Column<string>(type: "text", nullable: false),
                    Content = table.Column<byte[]>(type: "bytea", nullable: true),
                    Status = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_request_messages", x => x.Id);
                    // Deleting a response clears ResponseId on the messages that point to it
                    // rather than deleting them.
                    table.ForeignKey(
                        name: "FK_request_messages_response_messages_ResponseId",
                        column: x => x.ResponseId,
                        principalSchema: "ixrarix",
                        principalTable: "response_messages",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                    // Deleting a user keeps its messages and sets their UserId to null.
                    table.ForeignKey(
                        name: "FK_request_messages_users_UserId",
                        column: x => x.UserId,
                        principalSchema: "ixrarix",
                        principalTable: "users",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                });

            // Status-query rows hold external and API ids, current status, creation time, an
            // optional next request time, an integer Count and the ids of a request message and a
            // user. Only ApiId and NextRequestDateTime may be null.
            migrationBuilder.CreateTable(
                name: "status_requests",
                schema: "ixrarix",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    MessageType = table.Column<string>(type: "text", nullable: false),
                    ExternalId = table.Column<string>(type: "text", nullable: false),
                    ApiId = table.Column<string>(type: "text", nullable: true),
                    Status = table.Column<string>(type: "text", nullable: false),
                    CreateDateTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    NextRequestDateTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    Count = table.Column<int>(type: "integer", nullable: false),
                    RequestMessageId = table.Column<long>(type: "bigint", nullable: false),
                    UserId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_status_requests", x => x.Id);
                    // Deleting a user deletes its status requests.
                    table.ForeignKey(
                        name: "FK_status_requests_users_UserId",
                        column: x => x.UserId,
                        principalSchema: "ixrarix",
                        principalTable: "users",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Log of individual calls: date, type, endpoint, request and response text, error and
            // access token. RequestMessageId is nullable, so an event may stand alone; when it is
            // set, deleting the message deletes the event.
            migrationBuilder.CreateTable(
                name: "request_events",
                schema: "ixrarix",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Date = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Type = table.Column<string>(type: "text", nullable: false),
                    Endpoint = table.Column<string>(type: "text", nullable: true),
                    Request = table.Column<string>(type: "text", nullable: true),
                    Response = table.Column<string>(type: "text", nullable: true),
                    Error = table.Column<string>(type: "text", nullable: true),
                    AccessToken = table.Column<string>(type: "text", nullable: true),
                    RequestMessageId = table.Column<long>(type: "bigint", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_request_events", x => x.Id);
                    table.ForeignKey(
                        name: "FK_request_events_request_messages_RequestMessageId",
                        column: x => x.RequestMessageId,
                        principalSchema: "ixrarix",
                        principalTable: "request_messages",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // One row per status a message passed through, with its time and an optional
            // description; each row must belong to a message and is deleted along with it.
            migrationBuilder.CreateTable(
                name: "request_message_status_history",
                schema: "ixrarix",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    RequestMessageId = table.Column<long>(type: "bigint", nullable: false),
                    DateTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Status = table.Column<string>(type: "text", nullable: false),
                    Description = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_request_message_status_history", x => x.Id);
                    table.ForeignKey(
                        name: "FK_request_message_status_history_request_messages_RequestMess~",
                        column: x => x.RequestMessageId,
                        principalSchema: "ixrarix",
                        principalTable: "request_messages",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateIndex(
                name: "IX_config_Key",
                schema: "ixrarix",
                table: "config",
                column: "Key");

            // Unique: inserting a second credentials row with an existing ClientId fails, which is
            // what lets users join on ClientId.
            migrationBuilder.CreateIndex(
                name: "IX_organization_credentials_ClientId",
                schema: "ixrarix",
                table: "organization_credentials",
                column: "ClientId",
                unique: true);

            // PostgreSQL does not index foreign-key columns by itself; these indexes keep loading
            // a message's events or history, and the cascade deletes, from scanning the whole
            // child table.
            migrationBuilder.CreateIndex(
                name: "IX_request_events_RequestMessageId",
                schema: "ixrarix",
                table: "request_events",
                column: "RequestMessageId");

            migrationBuilder.CreateIndex(
                name: "IX_request_message_status_history_RequestMessageId",
                schema: "ixrarix",
                table: "request_message_status_history",
                column: "RequestMessageId");

            // Not unique, so several messages may share a DocumentNumber; the index only speeds up
            // lookups.
            migrationBuilder.CreateIndex(
                name: "IX_request_messages_DocumentNumber",
                schema: "ixrarix",
                table: "request_messages",
                column: "DocumentNumber");

            migrationBuilder.CreateIndex(
                name: "IX_request_messages_ResponseId",
                schema: "ixrarix",
                table: "request_messages",
                column: "ResponseId");

            // Serves queries filtered by Status, such as counting messages still in
            // ReceivedOnAdapter for the queue size.
            migrationBuilder.CreateIndex(
                name: "IX_request_messages_Status",
                schema: "ixrarix",
                table: "request_messages",
                column: "Status");

            migrationBuilder.CreateIndex(
                name: "IX_request_messages_UserId",
                schema: "ixrarix",
                table: "request_messages",
                column: "UserId");

            // Lookup index for finding a status request by its API id; like the ExternalId index
            // below, it is not unique.
            migrationBuilder.CreateIndex(
                name: "IX_status_requests_ApiId",
                schema: "ixrarix",
                table: "status_requests",
                column: "ApiId");

            migrationBuilder.CreateIndex(
                name: "IX_status_requests_ExternalId",
                schema: "ixrarix",
                table: "status_requests",
                column: "ExternalId");

            migrationBuilder.CreateIndex(
                name: "IX_status_requests_UserId",
                schema: "ixrarix",
                table: "status_requests",
                column: "UserId");

            // Users are looked up by Hash; the index is not unique, so duplicate hashes are not
            // rejected.
            migrationBuilder.CreateIndex(
                name: "IX_users_Hash",
                schema: "ixrarix",
                table: "users",
                column: "Hash");

            migrationBuilder.CreateIndex(
                name: "IX_users_OrganizationCredentialsClientId",
                schema: "ixrarix",
                table: "users",
                column: "OrganizationCredentialsClientId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drops in reverse dependency order: tables that hold foreign keys go first, then
            // response_messages and users, and finally organization_credentials, which users
            // reference. The schema itself is left in place.
            migrationBuilder.DropTable(
                name: "config",
                schema: "ixrarix");

            migrationBuilder.DropTable(
                name: "request_events",
                schema: "ixrarix");

            migrationBuilder.DropTable(
                name: "request_message_status_history",
                schema: "ixrarix");

            migrationBuilder.DropTable(
                name: "status_requests",
                schema: "ixrarix");

            migrationBuilder.DropTable(
                name: "request_messages",
                schema: "ixrarix");

            migrationBuilder.DropTable(
                name: "response_messages",
                schema: "ixrarix");

            migrationBuilder.DropTable(
                name: "users",
                schema: "ixrarix");

            migrationBuilder.DropTable(
                name: "organization_credentials",
                schema: "ixrarix");
        }
    }
}
