/*
 * Runs the adapter's request and message gRPC services against a real database from AdapterTestDb.
 * Each database test returns early when no connection string is set, and most reset the database
 * first. SendAsync serializes a content object with ToBlob into an AdapterRequest for adapter 5.
 * It then passes the request through a freshly built AdapterRequestGrpcService. The reply's Type
 * tells success, a typed response or RequestError, and the error content carries a code. The tests
 * cover organization-credential CRUD, status-request periods kept in the config table, raw SQL
 * inside a transaction, the message lifecycle from receipt to confirmation, and the queue size
 * reported by monitoring.
 */
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Database;
using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Adapter.Interfaces;
using CYRIBEX.TransitAgent.Adapter.Services.Configuration;
using CYRIBEX.TransitAgent.Adapter.Services.Grpc;
using CYRIBEX.TransitAgent.Adapter.Services.Monitoring;
using CYRIBEX.TransitAgent.Adapter.Services.Requests.Strategies;
using CYRIBEX.TransitAgent.Common.Contracts.Adapter;
using CYRIBEX.TransitAgent.Common.Enums;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Gateway.Services.Grpc.Message;
using CYRIBEX.TransitAgent.Gateway.Services.Grpc.Request;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace CYRIBEX.TransitAgent.Tests.Adapter;

[Collection("AdapterDb")]
public class RequestTests
{
    /// <summary>
    /// Id 5 is the adapter id that every request carries and that returned envelopes must show;
    /// "Тест" is what monitoring reports as its source.
    /// </summary>
    private static readonly ConfigurationServiceBase Service = new(5, "Тест", "Test");

    private static ConfigBase Config() => new(AdapterTestDb.WriteConfig(
        $$"""{"CONFIGURATION_PORT":"5201","DB_CONNECTION_STRING":"{{AdapterTestDb.ConnectionString}}"}"""));

    /// <summary>
    /// A new service is built per call, but every strategy shares the unit of work u, so what one
    /// call writes is visible to the next.
    /// </summary>
    private static async Task<AdapterResponse> SendAsync(TestUnitOfWork u, IConfigBase config, AdapterRequestType type, object content)
    {
        IRequestProcessStrategy[] strategies =
        [
            new TestCreateStrategy(u), new TestListStrategy(u), new TestGetStrategy(u), new TestUpdateStrategy(u),
            new OrganizationCredentialsDeleteRequestProcessStrategy<TestUnitOfWork, TestCredentials>(u),
            new StatusRequestPeriodsGetRequestProcessStrategy<TestUnitOfWork>(u),
            new StatusRequestPeriodsUpdateRequestProcessStrategy<TestUnitOfWork>(u, config)
        ];
        var service = new AdapterRequestGrpcService(strategies, new MonitoringServiceMock(Service));
        return await service.SendRequest(new AdapterRequest
        {
            AdapterId = 5, Type = (int)type, Content = ByteString.CopyFrom(content.ToBlob())
        }, new TestCallContext());
    }

    /// <summary>
    /// The reply is first required to be RequestError, so a success reply fails the test instead of
    /// yielding a null code.
    /// </summary>
    private static string? ErrorCode(AdapterResponse response)
    {
        Assert.Equal((int)AdapterRequestType.RequestError, response.Type);
        return response.Content.ToByteArray().ToModel<RequestErrorContent>().ErrorCode;
    }

    /// <summary>
    /// The anonymous object gives the payload the keys clientId, clientSecret and description.
    /// </summary>
    private static OrganizationCredentialsUpsertRequestContent Upsert(string? clientId, string secret, string description) =>
        new() { Payload = JObject.FromObject(new { clientId, clientSecret = secret, description }) };

    [Fact]
    public async Task Organization_credentials_crud_with_error_replies()
    {
        if (AdapterTestDb.ConnectionString == null) return;
        await AdapterTestDb.ResetAsync();
        var config = Config();
        using var u = AdapterTestDb.CreateUnitOfWork(config);
        const AdapterRequestType create = AdapterRequestType.OrganizationCredentialsCreateRequest;

        // The first create succeeds; the same clientId again gives the duplicate code, and a blank
        // clientId gives the generic error code.
        Assert.Equal((int)AdapterRequestType.Success, (await SendAsync(u, config, create, Upsert("c1", "s1", "first"))).Type);
        Assert.Equal("adapter.organizationCredentials.duplicate", ErrorCode(await SendAsync(u, config, create, Upsert("c1", "s2", "again"))));
        Assert.Equal("adapter.organizationCredentials.error", ErrorCode(await SendAsync(u, config, create, Upsert(" ", "s", "blank"))));

        // "Encrypted" as the secret keeps the stored one.
        var update = await SendAsync(u, config, AdapterRequestType.OrganizationCredentialsUpdateRequest, Upsert("c1", "Encrypted", "second"));
        Assert.Equal((int)AdapterRequestType.Success, update.Type);
        // A separate unit of work reads the row back from the database, so the check sees the
        // stored secret "s1" and not the update's placeholder.
        using (var check = AdapterTestDb.CreateUnitOfWork(config))
            Assert.Equal("s1", (await check.OrganizationCredentialsRepository.GetEntityAsync(e => e.ClientId == "c1"))!.ClientSecret);

        var get = await SendAsync(u, config, AdapterRequestType.OrganizationCredentialsGetRequest, new OrganizationCredentialsGetRequestContent { ClientId = "c1" });
        Assert.Equal((int)AdapterRequestType.OrganizationCredentialsGetResponse, get.Type);
        // The item is read by the key "Description", the spelling the get response uses.
        Assert.Equal("second", (string?)get.Content.ToByteArray().ToModel<OrganizationCredentialsGetResponseContent>().Item["Description"]);

        // "a0" is created after "c1", yet the list returns it first, so the list is ordered by
        // ClientId and not by insertion.
        await SendAsync(u, config, create, Upsert("a0", "s", "zero"));
        var list = await SendAsync(u, config, AdapterRequestType.OrganizationCredentialsListRequest, new { });
        Assert.Equal(new[] { "a0", "c1" }, list.Content.ToByteArray().ToModel<OrganizationCredentialsResponseContent>().Items.Select(i => i.ClientId));

        const AdapterRequestType delete = AdapterRequestType.OrganizationCredentialsDeleteRequest;
        // The first delete succeeds; after that, both another delete and a get of "c1" answer
        // notFound.
        Assert.Equal((int)AdapterRequestType.Success, (await SendAsync(u, config, delete, new OrganizationCredentialsDeleteRequestContent { ClientId = "c1" })).Type);
        Assert.Equal("adapter.organizationCredentials.notFound", ErrorCode(await SendAsync(u, config, delete, new OrganizationCredentialsDeleteRequestContent { ClientId = "c1" })));
        Assert.Equal("adapter.organizationCredentials.notFound", ErrorCode(await SendAsync(u, config,
            AdapterRequestType.OrganizationCredentialsGetRequest, new OrganizationCredentialsGetRequestContent { ClientId = "c1" })));
        // An AuthCodeRequest gets no reply: the call throws NotImplementedException.
        await Assert.ThrowsAsync<NotImplementedException>(() => SendAsync(u, config, AdapterRequestType.AuthCodeRequest, new { }));
    }

    [Fact]
    public async Task Status_request_periods_are_stored_in_the_config_table()
    {
        if (AdapterTestDb.ConnectionString == null) return;
        await AdapterTestDb.ResetAsync();
        var config = Config();
        using var u = AdapterTestDb.CreateUnitOfWork(config);
        async Task<string> GetAsync() => (await SendAsync(u, config, AdapterRequestType.StatusRequestPeriodsGetRequest, new { }))
            .Content.ToByteArray().ToModel<StatusRequestPeriodsResponseContent>().PeriodsJson;

        // A freshly reset database answers with the empty array "[]".
        Assert.Equal("[]", await GetAsync());
        // Two updates in a row show that each one overwrites the last, in both the stored table
        // and the live config object handed to the update strategy.
        foreach (var periods in new[] { "[5,10]", "[1]" })
        {
            var update = await SendAsync(u, config, AdapterRequestType.StatusRequestPeriodsUpdateRequest,
                new StatusRequestPeriodsUpdateRequestContent { PeriodsJson = periods });
            Assert.Equal((int)AdapterRequestType.Success, update.Type);
            Assert.Equal(periods, await GetAsync());
            Assert.Equal(periods, config[DefaultConfigKeys.STATUS_REQUEST_PERIODS]);
        }
    }

    [Fact]
    public async Task Raw_sql_leaves_the_connection_of_an_open_transaction_open()
    {
        if (AdapterTestDb.ConnectionString == null) return;
        // The context is built directly and not through CreateUnitOfWork, and no reset is needed
        // because only SELECT 1 runs.
        var context = new TestDbContext(AdapterTestDb.ConnectionString);
        using var u = new TestUnitOfWork(context);
        await using var transaction = await context.Database.BeginTransactionAsync();

        Assert.Equal(1, await u.ExecuteSqlAsync("SELECT 1"));
        // The transaction owns the connection; if ExecuteSqlAsync closed it, the commit below
        // would fail.
        Assert.Equal(System.Data.ConnectionState.Open, context.Database.GetDbConnection().State);
        await transaction.CommitAsync();
    }

    /// <summary>
    /// Turns an incoming envelope into a stored payment message keyed by its ExternalId, and
    /// answers with the stored content unchanged, so an envelope handed back carries the bytes that
    /// were sent.
    /// </summary>
    private class TestMessageService(TestUnitOfWork u) : AdapterMessageGrpcServiceBase<TestUnitOfWork, TestRequestMessage, TestMessageType>(u, Service)
    {
        protected override Task<TestRequestMessage> CreateRequestMessageAsync(Envelope envelope, CancellationToken cancellationToken) =>
            Task.FromResult(new TestRequestMessage { DocumentNumber = envelope.ExternalId, MessageType = TestMessageType.Payment, Content = envelope.Content.ToByteArray() });

        protected override byte[] CreateResponseContent(TestRequestMessage request) => request.Content!;
    }

    [Fact]
    public async Task Messages_are_stored_handed_back_when_ready_until_confirmed_and_counted_by_monitoring()
    {
        if (AdapterTestDb.ConnectionString == null) return;
        await AdapterTestDb.ResetAsync();
        var config = Config();
        using var u = AdapterTestDb.CreateUnitOfWork(config);
        var service = new TestMessageService(u);
        var context = new TestCallContext();
        async Task<Envelope[]> GetAsync() => (await service.GetMessages(new ResponsesRequest { Limit = 10 }, context)).Envelopes.ToArray();

        // A received message is stored with status ReceivedOnAdapter, and GetMessages does not
        // hand it out yet.
        await service.SendMessage(new Envelope { ExternalId = "doc-1", Content = ByteString.CopyFromUtf8("payment") }, context);
        var stored = (await u.RequestMessageRepository.GetEntitiesAsync()).Single();
        Assert.Equal(MessageStatus.ReceivedOnAdapter, stored.Status);
        Assert.Empty(await GetAsync());

        // Only after the status is set to ReadyToSendFromAdapter does GetMessages return the
        // message.
        stored.Status = MessageStatus.ReadyToSendFromAdapter;
        await u.SaveAsync();
        // Two calls both return the message, so handing it out does not consume it; only a
        // confirmation does.
        for (var i = 0; i < 2; i++)
        {
            var envelope = Assert.Single(await GetAsync());
            // The envelope's ExternalId is the stored row id with "-0" appended, e.g. id 1 gives
            // "1-0".
            Assert.Equal(($"{stored.Id}-0", 5, "payment"), (envelope.ExternalId, envelope.AdapterId, envelope.Content.ToStringUtf8()));
        }

        var confirmations = new RequestMessageConfirmations();
        confirmations.ExternalIds.Add($"{stored.Id}-0");
        // Confirming that id moves the message to ReceivedOnTerminal, and GetMessages stops
        // returning it.
        await service.SendConfirmations(confirmations, context);
        Assert.Empty(await GetAsync());
        Assert.Equal(MessageStatus.ReceivedOnTerminal, stored.Status);

        // Monitoring resolves ICommandsUnitOfWork per scope, and each scope here gets a new unit
        // of work on the test database.
        var scopes = new ServiceCollection().AddScoped<ICommandsUnitOfWork>(_ => AdapterTestDb.CreateUnitOfWork(config))
            .BuildServiceProvider().GetRequiredService<IServiceScopeFactory>();
        // An empty strategy list is enough, because only GetAdaptersMonitoring is called.
        var monitoring = await new AdapterRequestGrpcService([], new MonitoringServiceBase(scopes, Service))
            .GetAdaptersMonitoring(new Empty(), context);
        var info = monitoring.Blob.ToByteArray().ToModel<MonitoringInfoContract>();
        // The one stored message shows up as QueueSize 1, and the database size and RAM usage must
        // both be positive.
        Assert.Equal(("Тест", 1), (info.MonitoringSource, info.QueueSize));
        Assert.True(info.DbSize > 0 && info.RamUsage > 0);
    }
}
