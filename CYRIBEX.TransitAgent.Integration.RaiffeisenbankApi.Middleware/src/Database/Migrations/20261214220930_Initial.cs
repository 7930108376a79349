/*
 * Creates the adapter's PostgreSQL tables in one step: configuration, organisation credentials,
 * users, request and response messages, request events, status history, and status requests with
 * their child rows. Up creates tables in foreign-key order, principals before dependents, then
 * adds the indexes. Down drops them in the reverse dependency order. Identity columns use Npgsql's
 * identity-by-default strategy, so rows may also be inserted with explicit ids. Message types and
 * bank statuses are text, while request message status, history status and event type are
 * integers, so those enums must keep their numbers.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Migrations
{
    /// <inheritdoc />
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Every table below lives in this schema; EnsureSchema creates it only if it is
            // absent, so an existing schema is reused, and Down never drops it.
            migrationBuilder.EnsureSchema(
                name: "raiffeisen");

            // Key-value settings; Key is the primary key, so each setting appears once, and Value
            // may be null.
            migrationBuilder.CreateTable(
                name: "config",
                schema: "raiffeisen",
                columns: table => new
                {
                    Key = table.Column<string>(type: "text", nullable: false),
                    Value = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_config", x => x.Key);
                });

            // Client credentials for signing in to the bank; ClientId and ClientSecret are
            // nullable here, and ClientId's uniqueness comes from the index created further down.
            migrationBuilder.CreateTable(
                name: "organization_credentials",
                schema: "raiffeisen",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ClientId = table.Column<string>(type: "text", nullable: true),
                    ClientSecret = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_organization_credentials", x => x.Id);
                });

            // Users hold their current access, refresh and id tokens, all NOT NULL, so every
            // insert or update of a user must set all three.
            migrationBuilder.CreateTable(
                name: "users",
                schema: "raiffeisen",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Hash = table.Column<string>(type: "text", nullable: false),
                    AccessToken = table.Column<string>(type: "text", nullable: false),
                    RefreshToken = table.Column<string>(type: "text", nullable: false),
                    IdToken = table.Column<string>(type: "text", nullable: false),
                    OrganizationCredentialsId = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_users", x => x.Id);
                    // Deleting a credentials row deletes its users and, through the cascades
                    // below, their status requests and child rows; their request messages stay,
                    // with UserId set to null.
                    table.ForeignKey(
                        name: "FK_users_organization_credentials_OrganizationCredentialsId",
                        column: x => x.OrganizationCredentialsId,
                        principalSchema: "raiffeisen",
                        principalTable: "organization_credentials",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // DocumentNumber is required but not unique, Content may be null, MessageType is text
            // and Status is an integer. CreateDateTime is timestamp without time zone, so no
            // offset is stored and all writers must use the same clock.
            migrationBuilder.CreateTable(
                name: "request_messages",
                schema: "raiffeisen",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    UserId = table.Column<int>(type: "integer", nullable: true),
                    CreateDateTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    DocumentNumber = table.Column<string>(type: "text", nullable: false),
                    MessageType = table.Column<string>(type: "text", nullable: false),
                    Content = table.Column<byte[]>(type: "bytea", nullable: true),
                    Status = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_request_messages", x => x.Id);
                    // SetNull needs UserId to be nullable; removing a user keeps its messages with
                    // their events, history and response, and only clears UserId.
                    table.ForeignKey(
                        name: "FK_request_messages_users_UserId",
                        column: x => x.UserId,
                        principalSchema: "raiffeisen",
                        principalTable: "users",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                });

            // Status polling state per payment message: NextRequestDateTime and Count are NOT
            // NULL, so each row carries a next poll time and a counter from the start, and Status
            // and MessageType are stored as text.
            migrationBuilder.CreateTable(
                name: "status_requests",
                schema: "raiffeisen",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    UserId = table.Column<int>(type: "integer", nullable: false),
                    MessageType = table.Column<string>(type: "text", nullable: false),
                    ExternalId = table.Column<string>(type: "text", nullable: false),
                    CreateDateTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    NextRequestDateTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Count = table.Column<int>(type: "integer", nullable: false),
                    Status = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_status_requests", x => x.Id);
                    // Removing a user removes its status requests, and with them their
                    // child_status_requests rows.
                    table.ForeignKey(
                        name: "FK_status_requests_users_UserId",
                        column: x => x.UserId,
                        principalSchema: "raiffeisen",
                        principalTable: "users",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Log of HTTP calls to the bank. Type is an integer, unlike the text message types
            // elsewhere, and RequestMessageId is nullable, so an event may belong to no message.
            migrationBuilder.CreateTable(
                name: "request_events",
                schema: "raiffeisen",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Date = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Type = table.Column<int>(type: "integer", nullable: false),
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
                    // Deleting a request message deletes its events; events whose RequestMessageId
                    // is null are never reached by this cascade.
                    table.ForeignKey(
                        name: "FK_request_events_request_messages_RequestMessageId",
                        column: x => x.RequestMessageId,
                        principalSchema: "raiffeisen",
                        principalTable: "request_messages",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Status changes of a request message over time; Status is an integer, like
            // request_messages.Status.
            migrationBuilder.CreateTable(
                name: "request_message_status_history",
                schema: "raiffeisen",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    RequestMessageId = table.Column<long>(type: "bigint", nullable: false),
                    DateTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    Description = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_request_message_status_history", x => x.Id);
                    // The name is cut to 63 characters, PostgreSQL's identifier limit: 3 for FK_,
                    // 30 for the table, 1 underscore, 16 for request_messages, 1 underscore and 12
                    // for RequestMess~. Dropping or renaming this constraint has to use this exact
                    // name.
                    table.ForeignKey(
                        name: "FK_request_message_status_history_request_messages_RequestMess~",
                        column: x => x.RequestMessageId,
                        principalSchema: "raiffeisen",
                        principalTable: "request_messages",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Id is both the primary key and the foreign key to request_messages, with no
            // identity, so a response takes its request's Id and at most one response exists per
            // request. Content is required here, unlike request_messages.Content.
            migrationBuilder.CreateTable(
                name: "response_messages",
                schema: "raiffeisen",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false),
                    MessageType = table.Column<string>(type: "text", nullable: false),
                    Content = table.Column<byte[]>(type: "bytea", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_response_messages", x => x.Id);
                    table.ForeignKey(
                        name: "FK_response_messages_request_messages_Id",
                        column: x => x.Id,
                        principalSchema: "raiffeisen",
                        principalTable: "request_messages",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // One row per payment inside a status request; ExternalId may be null and Status is
            // text.
            migrationBuilder.CreateTable(
                name: "child_status_requests",
                schema: "raiffeisen",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    StatusRequestId = table.Column<long>(type: "bigint", nullable: false),
                    ExternalId = table.Column<string>(type: "text", nullable: true),
                    Status = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_child_status_requests", x => x.Id);
                    // Removing a status request removes its children.
                    table.ForeignKey(
                        name: "FK_child_status_requests_status_requests_StatusRequestId",
                        column: x => x.StatusRequestId,
                        principalSchema: "raiffeisen",
                        principalTable: "status_requests",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // PostgreSQL does not index foreign-key columns by itself; this index and the other
            // foreign-key indexes below keep cascade deletes and per-parent lookups from scanning
            // whole tables.
            migrationBuilder.CreateIndex(
                name: "IX_child_status_requests_StatusRequestId",
                schema: "raiffeisen",
                table: "child_status_requests",
                column: "StatusRequestId");

            migrationBuilder.CreateIndex(
                name: "IX_config_Key",
                schema: "raiffeisen",
                table: "config",
                column: "Key");

            // No two credentials share a non-null ClientId; under PostgreSQL's default NULL
            // handling, several rows may still leave ClientId null.
            migrationBuilder.CreateIndex(
                name: "IX_organization_credentials_ClientId",
                schema: "raiffeisen",
                table: "organization_credentials",
                column: "ClientId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_request_events_RequestMessageId",
                schema: "raiffeisen",
                table: "request_events",
                column: "RequestMessageId");

            migrationBuilder.CreateIndex(
                name: "IX_request_message_status_history_RequestMessageId",
                schema: "raiffeisen",
                table: "request_message_status_history",
                column: "RequestMessageId");

            // Non-unique, so a lookup by document number may return several messages.
            migrationBuilder.CreateIndex(
                name: "IX_request_messages_DocumentNumber",
                schema: "raiffeisen",
                table: "request_messages",
                column: "DocumentNumber");

            // Lets queries filter messages by their integer status without a full scan.
            migrationBuilder.CreateIndex(
                name: "IX_request_messages_Status",
                schema: "raiffeisen",
                table: "request_messages",
                column: "Status");

            // Also lets the SetNull on user removal find that user's messages by index.
            migrationBuilder.CreateIndex(
                name: "IX_request_messages_UserId",
                schema: "raiffeisen",
                table: "request_messages",
                column: "UserId");

            // Non-unique index for finding status requests by ExternalId.
            migrationBuilder.CreateIndex(
                name: "IX_status_requests_ExternalId",
                schema: "raiffeisen",
                table: "status_requests",
                column: "ExternalId");

            migrationBuilder.CreateIndex(
                name: "IX_status_requests_UserId",
                schema: "raiffeisen",
                table: "status_requests",
                column: "UserId");

            // Hash is unique: inserting a second user with the same hash fails instead of adding a
            // duplicate.
            migrationBuilder.CreateIndex(
                name: "IX_users_Hash",
                schema: "raiffeisen",
                table: "users",
                column: "Hash",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_users_OrganizationCredentialsId",
                schema: "raiffeisen",
                table: "users",
                column: "OrganizationCredentialsId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down drops dependents before their principals: children of status_requests first,
            // then the tables that reference request_messages, then status_requests,
            // request_messages, users and finally organization_credentials; config has no
            // references and could go at any point.
            migrationBuilder.DropTable(
                name: "child_status_requests",
                schema: "raiffeisen");

            migrationBuilder.DropTable(
                name: "config",
                schema: "raiffeisen");

            migrationBuilder.DropTable(
                name: "request_events",
                schema: "raiffeisen");

            migrationBuilder.DropTable(
                name: "request_message_status_history",
                schema: "raiffeisen");

            migrationBuilder.DropTable(
                name: "response_messages",
                schema: "raiffeisen");

            // status_requests has to go before users, whose rows it references.
            migrationBuilder.DropTable(
                name: "status_requests",
                schema: "raiffeisen");

            migrationBuilder.DropTable(
                name: "request_messages",
                schema: "raiffeisen");

            // users goes only after request_messages and status_requests, which reference it, and
            // before organization_credentials, which it references.
            migrationBuilder.DropTable(
                name: "users",
                schema: "raiffeisen");

            migrationBuilder.DropTable(
                name: "organization_credentials",
                schema: "raiffeisen");
        }
    }
}
