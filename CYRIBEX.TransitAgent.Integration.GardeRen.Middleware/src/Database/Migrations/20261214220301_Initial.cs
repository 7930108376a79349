/*
 * Builds the garderen schema in PostgreSQL: a key/value config table, organisation credentials,
 * the users that belong to them, and the request messages and status requests that hang off users,
 * together with the events, signatures, status history and responses that hang off messages. Up
 * creates each principal table before the tables that reference it and then adds the indexes; Down
 * drops them in the opposite direction so no foreign key is left pointing at a missing table.
 * Every foreign key cascades, so deleting one credentials row removes its users, their messages
 * and status requests, and everything attached to those messages.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.src.Database.Migrations
{
    /// <inheritdoc />
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The schema must exist before any table is created in it; Down drops only the tables
            // and leaves the schema in place.
            migrationBuilder.EnsureSchema(
                name: "garderen");

            // Config holds text settings addressed by a text key; Value may be NULL, so a key can
            // exist with no value.
            migrationBuilder.CreateTable(
                name: "config",
                schema: "garderen",
                columns: table => new
                {
                    Key = table.Column<string>(type: "text", nullable: false),
                    Value = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // The key itself is the primary key, so each setting name appears once.
                    table.PrimaryKey("PK_config", x => x.Key);
                });

            // Certificate bytes (read elsewhere as PKCS#12 with CertificatePassword) and the
            // password are nullable, so credentials can exist without a client certificate, while
            // CertificateType is a non-null integer and always holds some value. Ids are identity
            // columns generated by default, which still lets an insert supply an explicit value.
            migrationBuilder.CreateTable(
                name: "organization_credentials",
                schema: "garderen",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ClientId = table.Column<string>(type: "text", nullable: true),
                    ClientSecret = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true),
                    Certificate = table.Column<byte[]>(type: "bytea", nullable: true),
                    CertificatePassword = table.Column<string>(type: "text", nullable: true),
                    CertificateType = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_organization_credentials", x => x.Id);
                });

            // Users are found by Hash and carry an access token; each belongs to exactly one
            // credentials row, since OrganizationCredentialsId is not nullable.
            migrationBuilder.CreateTable(
                name: "users",
                schema: "garderen",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Hash = table.Column<string>(type: "text", nullable: false),
                    AccessToken = table.Column<string>(type: "text", nullable: false),
                    OrganizationCredentialsId = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_users", x => x.Id);
                    // Removing a credentials row deletes its users, and through them their request
                    // messages and status requests.
                    table.ForeignKey(
                        name: "FK_users_organization_credentials_OrganizationCredentialsId",
                        column: x => x.OrganizationCredentialsId,
                        principalSchema: "garderen",
                        principalTable: "organization_credentials",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Request messages hold the document number, the message type and the status as
            // integers, and the raw content as bytea, which may be NULL.
            migrationBuilder.CreateTable(
                name: "request_messages",
                schema: "garderen",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    UserId = table.Column<int>(type: "integer", nullable: false),
                    DocumentNumber = table.Column<string>(type: "text", nullable: false),
                    MessageType = table.Column<int>(type: "integer", nullable: false),
                    Content = table.Column<byte[]>(type: "bytea", nullable: true),
                    Status = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_request_messages", x => x.Id);
                    // Every message belongs to one user; deleting the user deletes the message
                    // along with its events, signs, history and response.
                    table.ForeignKey(
                        name: "FK_request_messages_users_UserId",
                        column: x => x.UserId,
                        principalSchema: "garderen",
                        principalTable: "users",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Status requests use a text primary key with no identity, so the caller must supply
            // Id, and MessageType and Status are stored as text here, unlike the integer columns
            // of request_messages. An insert that omits Status gets RECEIVED from the column
            // default. The timestamps carry no offset, so writers and readers must agree on which
            // clock they use.
            migrationBuilder.CreateTable(
                name: "status_requests",
                schema: "garderen",
                columns: table => new
                {
                    Id = table.Column<string>(type: "text", nullable: false),
                    MessageType = table.Column<string>(type: "text", nullable: false),
                    ExternalId = table.Column<string>(type: "text", nullable: false),
                    ApiId = table.Column<string>(type: "text", nullable: true),
                    Status = table.Column<string>(type: "text", nullable: false, defaultValue: "RECEIVED"),
                    CreateDateTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    NextRequestDateTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    Count = table.Column<int>(type: "integer", nullable: false),
                    UserId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_status_requests", x => x.Id);
                    // Like request messages, status requests are removed with their user.
                    table.ForeignKey(
                        name: "FK_status_requests_users_UserId",
                        column: x => x.UserId,
                        principalSchema: "garderen",
                        principalTable: "users",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Request events log one exchange each: endpoint, request and response text, error and
            // the access token used, all optional; only Date and Type are required.
            migrationBuilder.CreateTable(
                name: "request_events",
                schema: "garderen",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    XRequestId = table.Column<string>(type: "text", nullable: true),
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
                    // RequestMessageId is nullable, so an event may stand alone; when it is set,
                    // deleting the message deletes the event.
                    table.ForeignKey(
                        name: "FK_request_events_request_messages_RequestMessageId",
                        column: x => x.RequestMessageId,
                        principalSchema: "garderen",
                        principalTable: "request_messages",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Signatures mirror RequestMessageSignEntity: Signature is NOT NULL and every sign
            // must point at an existing message.
            migrationBuilder.CreateTable(
                name: "request_message_signs",
                schema: "garderen",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Number = table.Column<int>(type: "integer", nullable: false),
                    CertificateSerialNumber = table.Column<string>(type: "text", nullable: true),
                    Signature = table.Column<string>(type: "text", nullable: false),
                    Group = table.Column<string>(type: "text", nullable: true),
                    RequestMessageId = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_request_message_signs", x => x.Id);
                    table.ForeignKey(
                        name: "FK_request_message_signs_request_messages_RequestMessageId",
                        column: x => x.RequestMessageId,
                        principalSchema: "garderen",
                        principalTable: "request_messages",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Status history rows record a status integer and a time for each message, with an
            // optional description.
            migrationBuilder.CreateTable(
                name: "request_message_status_history",
                schema: "garderen",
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
                    // The constraint name ends in a tilde because it is shortened to fit
                    // PostgreSQL's 63-byte identifier limit; any rename or drop must use this
                    // exact string.
                    table.ForeignKey(
                        name: "FK_request_message_status_history_request_messages_RequestMess~",
                        column: x => x.RequestMessageId,
                        principalSchema: "garderen",
                        principalTable: "request_messages",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Responses have no identity on Id: the same column is both primary key and foreign
            // key to request_messages, so each message has at most one response, inserted with its
            // message's Id. Content is NOT NULL here, unlike in request_messages.
            migrationBuilder.CreateTable(
                name: "response_messages",
                schema: "garderen",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false),
                    MessageType = table.Column<int>(type: "integer", nullable: false),
                    Content = table.Column<byte[]>(type: "bytea", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_response_messages", x => x.Id);
                    // Because the key is the foreign key, deleting a message deletes its response.
                    table.ForeignKey(
                        name: "FK_response_messages_request_messages_Id",
                        column: x => x.Id,
                        principalSchema: "garderen",
                        principalTable: "request_messages",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateIndex(
                name: "IX_config_Key",
                schema: "garderen",
                table: "config",
                column: "Key");

            // This index is unique, so two credentials rows cannot share a ClientId; PostgreSQL
            // still allows several rows whose ClientId is NULL.
            migrationBuilder.CreateIndex(
                name: "IX_organization_credentials_ClientId",
                schema: "garderen",
                table: "organization_credentials",
                column: "ClientId",
                unique: true);

            // Each foreign key column gets its own index, so lookups by parent and cascade deletes
            // can find child rows without scanning the table.
            migrationBuilder.CreateIndex(
                name: "IX_request_events_RequestMessageId",
                schema: "garderen",
                table: "request_events",
                column: "RequestMessageId");

            migrationBuilder.CreateIndex(
                name: "IX_request_message_signs_RequestMessageId",
                schema: "garderen",
                table: "request_message_signs",
                column: "RequestMessageId");

            migrationBuilder.CreateIndex(
                name: "IX_request_message_status_history_RequestMessageId",
                schema: "garderen",
                table: "request_message_status_history",
                column: "RequestMessageId");

            migrationBuilder.CreateIndex(
                name: "IX_request_messages_DocumentNumber",
                schema: "garderen",
                table: "request_messages",
                column: "DocumentNumber");

            // Status is indexed for queries that filter on it, such as counting the messages still
            // waiting to be sent.
            migrationBuilder.CreateIndex(
                name: "IX_request_messages_Status",
                schema: "garderen",
                table: "request_messages",
                column: "Status");

            migrationBuilder.CreateIndex(
                name: "IX_request_messages_UserId",
                schema: "garderen",
                table: "request_messages",
                column: "UserId");

            // ApiId is nullable and not unique, so several status requests may share a value or
            // have none.
            migrationBuilder.CreateIndex(
                name: "IX_status_requests_ApiId",
                schema: "garderen",
                table: "status_requests",
                column: "ApiId");

            // ExternalId is indexed but not unique either.
            migrationBuilder.CreateIndex(
                name: "IX_status_requests_ExternalId",
                schema: "garderen",
                table: "status_requests",
                column: "ExternalId");

            migrationBuilder.CreateIndex(
                name: "IX_status_requests_Id",
                schema: "garderen",
                table: "status_requests",
                column: "Id");

            migrationBuilder.CreateIndex(
                name: "IX_status_requests_UserId",
                schema: "garderen",
                table: "status_requests",
                column: "UserId");

            // The index on Hash is not unique; the lookup by hash takes the first match.
            migrationBuilder.CreateIndex(
                name: "IX_users_Hash",
                schema: "garderen",
                table: "users",
                column: "Hash");

            migrationBuilder.CreateIndex(
                name: "IX_users_OrganizationCredentialsId",
                schema: "garderen",
                table: "users",
                column: "OrganizationCredentialsId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down drops tables that hold foreign keys before the tables they point to: config and
            // the children of request_messages first, then status_requests, request_messages,
            // users and finally organization_credentials. Dropping a table also drops its indexes,
            // so none are removed separately.
            migrationBuilder.DropTable(
                name: "config",
                schema: "garderen");

            migrationBuilder.DropTable(
                name: "request_events",
                schema: "garderen");

            migrationBuilder.DropTable(
                name: "request_message_signs",
                schema: "garderen");

            migrationBuilder.DropTable(
                name: "request_message_status_history",
                schema: "garderen");

            migrationBuilder.DropTable(
                name: "response_messages",
                schema: "garderen");

            migrationBuilder.DropTable(
                name: "status_requests",
                schema: "garderen");

            // request_messages can go only after events, signs, history and responses, which all
            // reference it.
            migrationBuilder.DropTable(
                name: "request_messages",
                schema: "garderen");

            // users can go once request_messages and status_requests, its two dependents, are
            // gone.
            migrationBuilder.DropTable(
                name: "users",
                schema: "garderen");

            // organization_credentials is last because users referenced it.
            migrationBuilder.DropTable(
                name: "organization_credentials",
                schema: "garderen");
        }
    }
}
