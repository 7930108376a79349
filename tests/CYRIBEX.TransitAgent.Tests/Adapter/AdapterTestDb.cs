/*
 * Builds a throwaway adapter database for the adapter tests. Test entity, DTO, context,
 * unit-of-work and strategy types plug into the adapter's generic bases. AdapterTestDb resets the
 * schema and writes config files. TestUnitOfWork and its two repositories share the one
 * TestDbContext it is given, and that context's connection string comes from the config passed to
 * CreateUnitOfWork. Tests call ResetAsync first, so they belong to the non-parallel AdapterDb
 * collection. TestCallContext lets them call gRPC service methods directly, with no server
 * running.
 */
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Contracts;
using CYRIBEX.TransitAgent.Adapter.Database;
using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using CYRIBEX.TransitAgent.Adapter.Database.Repositories.Generic;
using CYRIBEX.TransitAgent.Adapter.Services.Requests.Strategies;
using CYRIBEX.TransitAgent.Common.Contracts.Adapter;
using Grpc.Core;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Newtonsoft.Json.Linq;
using Npgsql;

namespace CYRIBEX.TransitAgent.Tests.Adapter;

// An adapter's database as a bank adapter builds it on the 002 bases, in its own schema.
public class TestCredentials : IOrganizationCredentialsEntity
{
    public long Id { get; set; }
    public string? ClientId { get; set; }
    public string? ClientSecret { get; set; }
    public string? Description { get; set; }
}

public class TestCredentialsDto : IOrganizationCredentialsDto
{
    public string? ClientId { get; set; }
    public string? ClientSecret { get; set; }
    public string? Description { get; set; }
}

public enum TestMessageType { Unknown, Payment }

public class TestRequestMessage : RequestMessageEntityBase<TestMessageType>
{
    /// <summary>
    /// The base's abstract members are met with no response and empty histories, so code that
    /// follows GetResponse on this type gets null.
    /// </summary>
    public override ResponseMessageEntityBase<TestMessageType> GetResponse => null!;
    public override RequestMessageStatusHistoryEventEntityBase<TestMessageType>[] GetStatusHistory => [];
    public override RequestEventEntityBase<TestMessageType>[] GetRequestEventHistory => [];
}

public class TestDbContext(string? connectionString) : AdapterDbContextBase(connectionString)
{
    public const string SCHEMA = "adapter_tests";
    /// <summary>
    /// Passed to the base through this override; ResetAsync drops and rebuilds the schema of
    /// exactly this name.
    /// </summary>
    protected override string Schema => SCHEMA;
    public DbSet<TestCredentials> Credentials => Set<TestCredentials>();
    public DbSet<TestRequestMessage> RequestMessages => Set<TestRequestMessage>();

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        // The test model has no migrations; its tables are made by AdapterTestDb.ResetAsync.
        optionsBuilder.ConfigureWarnings(w => w.Ignore(RelationalEventId.PendingModelChangesWarning));
        base.OnConfiguring(optionsBuilder);
    }
}

public class TestUnitOfWork(TestDbContext context) : ConfigUnitOfWorkBase<TestDbContext>(context),
    IOrganizationCredentialsUnitOfWork<TestCredentials>, IRequestMessageUnitOfWork<TestRequestMessage>
{
    /// <summary>
    /// Both repositories are built on the context handed to the base, so they and _context are one
    /// instance sharing one change tracker.
    /// </summary>
    public IGenericRepository<TestCredentials> OrganizationCredentialsRepository { get; } = new GenericRepository<TestDbContext, TestCredentials>(context);
    public IGenericRepository<TestRequestMessage> RequestMessageRepository { get; } = new GenericRepository<TestDbContext, TestRequestMessage>(context);

    /// <summary>
    /// Counts every stored request message, whatever its state, as the queue size.
    /// </summary>
    public override Task<int> GetMessagesQueueSizeAsync(CancellationToken cancellationToken = default) =>
        _context.RequestMessages.CountAsync(cancellationToken);
}

public class TestCreateStrategy(TestUnitOfWork u) : OrganizationCredentialsCreateRequestProcessStrategyBase<TestUnitOfWork, TestCredentials, TestCredentialsDto>(u)
{
    /// <summary>
    /// Copies the three DTO fields one to one; Id is left at its default of 0.
    /// </summary>
    protected override TestCredentials CreateEntity(TestCredentialsDto dto) =>
        new() { ClientId = dto.ClientId, ClientSecret = dto.ClientSecret, Description = dto.Description };
}

public class TestListStrategy(TestUnitOfWork u) : OrganizationCredentialsListRequestProcessStrategyBase<TestUnitOfWork, TestCredentials>(u)
{
    /// <summary>
    /// The null-forgiving operators only silence the compiler; a null ClientId or Description still
    /// passes through as null.
    /// </summary>
    protected override OrganizationCredentialsResponseContent.OrganizationCredentialsItem MapToItem(TestCredentials e) =>
        new() { ClientId = e.ClientId!, Description = e.Description! };
}

public class TestGetStrategy(TestUnitOfWork u) : OrganizationCredentialsGetRequestProcessStrategyBase<TestUnitOfWork, TestCredentials>(u)
{
    /// <summary>
    /// The item carries ClientId and Description only; ClientSecret is never put into the response.
    /// </summary>
    protected override JObject MapToResponseItem(TestCredentials e) => JObject.FromObject(new { e.ClientId, e.Description });
}

public class TestUpdateStrategy(TestUnitOfWork u) : OrganizationCredentialsUpdateRequestProcessStrategyBase<TestUnitOfWork, TestCredentials, TestCredentialsDto>(u);

public static class AdapterTestDb
{
    /// <summary>
    /// Null when TRANSIT_TEST_DB is unset; the database tests check for that and return at once.
    /// </summary>
    public static string? ConnectionString => Environment.GetEnvironmentVariable("TRANSIT_TEST_DB");

    /// <summary>
    /// Takes the connection string from the config rather than from TRANSIT_TEST_DB, so it reaches
    /// whatever database the config's settings point at; the tests hand it over as the
    /// ConfigUnitOfWorkFactory.
    /// </summary>
    public static TestUnitOfWork CreateUnitOfWork(IConfigBase config) => new(new TestDbContext(config.GetConnectionString()));

    /// <summary>
    /// Drops the test schema and creates its tables anew.
    /// </summary>
    public static async Task ResetAsync()
    {
        // The drop runs on its own connection, which is disposed before the context opens one; IF
        // EXISTS lets the first run pass, and CASCADE takes the schema's tables with it so no
        // leftover table blocks the rebuild.
        await using (var connection = new NpgsqlConnection(ConnectionString))
        {
            await connection.OpenAsync();
            await using var command = new NpgsqlCommand($"DROP SCHEMA IF EXISTS {TestDbContext.SCHEMA} CASCADE", connection);
            await command.ExecuteNonQueryAsync();
        }

        await using var context = new TestDbContext(ConnectionString);
        // Builds the tables of the context's model directly, with no migrations run.
        await context.GetService<IRelationalDatabaseCreator>().CreateTablesAsync();
    }

    /// <summary>
    /// A config.json in a new temporary folder.
    /// </summary>
    public static string WriteConfig(string json)
    {
        // A fresh GUID-named folder per call keeps each test's config.json apart from every other
        // test's.
        var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "adapter-tests-" + Guid.NewGuid().ToString("N")));
        var path = Path.Combine(dir.FullName, "config.json");
        File.WriteAllText(path, json);
        return path;
    }
}

/// <summary>
/// DisableParallelization keeps this collection from running alongside other collections, since
/// each of its tests resets the one shared schema.
/// </summary>
[CollectionDefinition("AdapterDb", DisableParallelization = true)]
public class AdapterDbCollection;

/// <summary>
/// A minimal ServerCallContext for calling gRPC service methods directly: no deadline
/// (DateTime.MaxValue), a token that never cancels, and empty request headers, so no
/// Accept-Language reaches the service.
/// </summary>
public class TestCallContext : ServerCallContext
{
    private readonly Metadata _headers = new();
    protected override string MethodCore => "test";
    protected override string HostCore => "localhost";
    protected override string PeerCore => "test";
    protected override DateTime DeadlineCore => DateTime.MaxValue;
    protected override Metadata RequestHeadersCore => _headers;
    protected override CancellationToken CancellationTokenCore => CancellationToken.None;
    protected override Metadata ResponseTrailersCore { get; } = new();
    protected override Status StatusCore { get; set; }
    protected override WriteOptions? WriteOptionsCore { get; set; }
    protected override AuthContext AuthContextCore => new(null, new Dictionary<string, List<AuthProperty>>());
    /// <summary>
    /// Propagation to child calls throws, so a service method that propagates its context cannot be
    /// run with this class.
    /// </summary>
    protected override ContextPropagationToken CreatePropagationTokenCore(ContextPropagationOptions? options) => throw new NotSupportedException();
    protected override Task WriteResponseHeadersAsyncCore(Metadata responseHeaders) => Task.CompletedTask;
}
