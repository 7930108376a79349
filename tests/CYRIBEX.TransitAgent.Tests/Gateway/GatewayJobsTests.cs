/*
 * Drives the gateway's configuration, message, request and monitoring gRPC services end to end
 * through one GatewayFixture instance, which xUnit shares across every test in the class. Because
 * of that sharing, host, database and adapter state carry over from one test to the next. Most
 * tests register the adapter first, call a gRPC client, and then check both the reply and the
 * database or adapter state the call should change. Config saves and restart calls cancel the
 * token from ConfigurationService.GetToken, so those tests take the token before the call and
 * restart the host afterwards. The last three tests build ChannelStorageService and
 * HostedSendService directly, using local IChannel and ISendQueueService implementations instead
 * of the running gateway's.
 */
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Contracts;
using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using CYRIBEX.TransitAgent.Adapter.Services.Monitoring;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Common.Gateway;
using CYRIBEX.TransitAgent.Gateway.Database.Entities;
using CYRIBEX.TransitAgent.Gateway.Database.Repositories;
using CYRIBEX.TransitAgent.Gateway.Model;
using CYRIBEX.TransitAgent.Gateway.Model.Contracts;
using CYRIBEX.TransitAgent.Gateway.Model.Enums;
using CYRIBEX.TransitAgent.Gateway.Services.AppInfo;
using CYRIBEX.TransitAgent.Gateway.Services.Channels;
using CYRIBEX.TransitAgent.Gateway.Services.Grpc.Message;
using CYRIBEX.TransitAgent.Gateway.Services.Grpc.Request;
using CYRIBEX.TransitAgent.Gateway.Services.Queue;

namespace CYRIBEX.TransitAgent.Tests.Gateway;

/// <summary>
/// The gateway's jobs as the terminal drives them, one test each, against the fake adapter.
/// </summary>
public class GatewayJobsTests(GatewayFixture gateway) : IClassFixture<GatewayFixture>
{
    /// <summary>
    /// Alias for the fixture's adapter id, so that route, envelope and database checks all refer to
    /// the adapter that RegisterAdapterAsync adds.
    /// </summary>
    private const int ADAPTER_ID = GatewayFixture.ADAPTER_ID;

    [Fact]
    public async Task GatewayConfig_IsReadWithRoutes_AndSavedWithRoutesBeforeARestart()
    {
        await gateway.RegisterAdapterAsync();

        // The config is read with an English Accept-Language header, and the title assertion
        // expects "Gateway" under it; the monitoring test, which sends no header, expects a
        // different name for the gateway.
        var reply = await gateway.Configuration.GetGatewayConfigAsync(new Empty(), new Metadata { { "Accept-Language", "en" } });
        Assert.Equal("Gateway", reply.Title);
        Assert.Equal(AdapterStatus.Run, reply.Status);
        // Config is JSON in UTF-8 bytes, and only the presence of the quoted key is checked, not
        // its value.
        Assert.Contains("\"GATEWAY_PORT\"", reply.Config.ToStringUtf8());
        var route = Assert.Single(reply.Routes);
        Assert.Equal(("Fake", AdapterStatus.Run, "9.9.9"), (route.Title, route.Status, route.Version));
        Assert.Contains("BANK_URL", route.Config.ToStringUtf8());

        // The token has to be taken before the save, because the save is expected to cancel it as
        // the signal to restart.
        var token = gateway.ConfigurationService.GetToken();
        // Only one key is sent, and the database check below looks that same key up.
        await gateway.Configuration.SetGatewayConfigAsync(new ConfigRequest { Config = ByteString.CopyFromUtf8("{\"REQUEST_MESSAGES_LIMIT\":\"50\"}") });

        Assert.True(token.IsCancellationRequested);
        // A fresh context reads what the save committed, and the route row must still exist after
        // a gateway config save.
        await using (var db = gateway.Database())
        {
            Assert.Equal("50", (await db.Set<ConfigPropertyEntity>().SingleAsync(p => p.Key == "REQUEST_MESSAGES_LIMIT")).Value);
            Assert.True(await db.Routes.AnyAsync(r => r.AdapterId == ADAPTER_ID));
        }
        // After the gateway config is saved, the adapter's config must still carry a non-empty
        // DB_CONNECTION_STRING.
        Assert.False(string.IsNullOrEmpty(gateway.Adapter.Config["DB_CONNECTION_STRING"]));
        // Reading 50 from the restarted host's config shows the saved property outlived the
        // restart.
        await gateway.RestartAsync();
        Assert.Equal("50", gateway.Config["REQUEST_MESSAGES_LIMIT"]);
    }

    [Fact]
    public async Task PingVersionLogMetricsAndRestart_AreAnswered()
    {
        await gateway.RegisterAdapterAsync();

        Assert.Equal(AdapterStatus.Run, (await gateway.Configuration.PingGatewayAsync(new Empty())).Status);
        Assert.Equal(new AppInfoService().Version, (await gateway.Configuration.GetGatewayVersionAsync(new Empty())).Version);
        var log = await gateway.Configuration.GetGatewayLogAsync(new Empty());
        // The archive name embeds the current local date in yyyyMMdd form, so the expected value
        // is built the same way.
        Assert.Equal($"log{DateTime.Today:yyyyMMdd}.zip", log.FileName);
        Assert.False(log.Blob.IsEmpty);
        // Metrics come back as JSON keyed by source name, each key holding an array of
        // HealthCheckMetricContract. The adapter's single metric is expected under the key "Фейк"
        // with the value "ok".
        var metrics = JsonConvert.DeserializeObject<Dictionary<string, HealthCheckMetricContract[]>>(
            (await gateway.Configuration.GetGatewayMetricsAsync(new Empty())).Metrics.ToStringUtf8())!;
        Assert.Equal("ok", Assert.Single(metrics["Фейк"]).Value);

        // Restart is checked the same way as a config save: the token taken earlier must be
        // cancelled. The fixture then restarts the host so later tests in the class find it
        // running.
        var token = gateway.ConfigurationService.GetToken();
        await gateway.Configuration.RestartGatewayAsync(new Empty());
        Assert.True(token.IsCancellationRequested);
        await gateway.RestartAsync();
    }

    [Fact]
    public async Task AdapterRegistration_IsKeptInTheDatabaseAcrossARestart()
    {
        await gateway.RegisterAdapterAsync();
        // Restarting right after registration means the route seen below was loaded back from the
        // database, not kept in memory.
        await gateway.RestartAsync();

        var route = Assert.Single((await gateway.Configuration.GetGatewayConfigAsync(new Empty())).Routes);
        Assert.Equal((ADAPTER_ID, AdapterStatus.Run), (route.AdapterId, route.Status));
        await using var db = gateway.Database();
        var entity = await db.Routes.SingleAsync(r => r.AdapterId == ADAPTER_ID);
        // The stored route keeps the registered address and is marked as configured.
        Assert.Equal(("https://localhost", true), (entity.Address, entity.IsConfigured));
    }

    /// <summary>
    /// One case is an ordinary document; the other has an external id starting with
    /// FakeAdapter.FAILING_PREFIX, which the fake adapter refuses.
    /// </summary>
    [Theory]
    [InlineData("doc-1", false)]
    [InlineData(FakeAdapter.FAILING_PREFIX + "-doc-2", true)]
    public async Task SentMessage_GoesThroughTheOutboxToTheAdapter_OrBecomesAnErrorStatus(string externalId, bool fails)
    {
        await gateway.RegisterAdapterAsync();

        await gateway.Messages.SendMessageAsync(new Envelope { AdapterId = ADAPTER_ID, ExternalId = externalId, Content = ByteString.CopyFromUtf8("payment") });

        // Sending goes through the outbox asynchronously. The test waits until the outbox row for
        // this id is gone, which has to happen on delivery and on failure alike.
        await GatewayFixture.WaitUntilAsync(async () =>
        {
            await using var db = gateway.Database();
            return !await db.OutboxMessages.AnyAsync(m => m.ExternalId == externalId);
        });
        // Results are filtered to this external id because the shared fixture may still hold
        // messages from other tests.
        var statuses = (await gateway.Messages.GetMessagesAsync(new ResponsesRequest { Limit = 100 })).Envelopes
            .Where(e => e.ExternalId == externalId).ToArray();
        // On success the adapter holds the content and the gateway has produced no status envelope
        // for it.
        if (!fails)
        {
            Assert.Equal("payment", Assert.Single(gateway.Adapter.Received, e => e.ExternalId == externalId).Content.ToStringUtf8());
            Assert.Empty(statuses);
            return;
        }

        var status = Assert.Single(statuses);
        // A failure comes back as an envelope from the gateway itself, addressed with
        // Consts.GATEWAY_ID. Its content is a GatewayStatusMessage carrying the external id as
        // ConversationId and ERROR severity.
        Assert.Equal(Consts.GATEWAY_ID, status.AdapterId);
        var message = status.Content.ToByteArray().ToModel<GatewayStatusMessage>();
        Assert.Equal((externalId, Severity.ERROR), (message.ConversationId, message.Severity));
        Assert.Contains("bank refused the document", message.Message);
        // The status is confirmed so it does not stay in the list for later tests that share the
        // fixture.
        await gateway.Messages.SendConfirmationsAsync(new RequestMessageConfirmations { AdapterId = Consts.GATEWAY_ID, ExternalIds = { externalId } });
    }

    [Fact]
    public async Task AdapterResponses_ArePolledIntoTheInbox_AndGoneOnceTheTerminalConfirms()
    {
        // The pending response is placed before registration, so the gateway's polling can fetch
        // it as soon as the route exists.
        gateway.Adapter.Pending["in-1"] = new Envelope { ExternalId = "in-1", Content = ByteString.CopyFromUtf8("statement") };
        await gateway.RegisterAdapterAsync();

        // The wait ends when the adapter records a confirmation for in-1; only after that is the
        // response expected in the gateway's list.
        await GatewayFixture.WaitUntilAsync(() => Task.FromResult(gateway.Adapter.Confirmed.Contains("in-1")));
        var received = Assert.Single((await gateway.Messages.GetMessagesAsync(new ResponsesRequest { Limit = 100 })).Envelopes,
            e => e.ExternalId == "in-1");
        Assert.Equal((ADAPTER_ID, "statement"), (received.AdapterId, received.Content.ToStringUtf8()));

        // The terminal-side confirmation is what removes the response from the next GetMessages
        // result.
        await gateway.Messages.SendConfirmationsAsync(new RequestMessageConfirmations { AdapterId = ADAPTER_ID, ExternalIds = { "in-1" } });

        Assert.DoesNotContain((await gateway.Messages.GetMessagesAsync(new ResponsesRequest { Limit = 100 })).Envelopes,
            e => e.ExternalId == "in-1");
    }

    [Fact]
    public async Task RequestsAndAdminCalls_AreForwardedToTheAdapter_AndRemoveDropsTheRoute()
    {
        await gateway.RegisterAdapterAsync();

        // The fake adapter answers with the same Type and the content prefixed with "echo:", which
        // proves the request reached it.
        var response = await gateway.Requests.SendRequestAsync(new AdapterRequest { AdapterId = ADAPTER_ID, Type = 7, Content = ByteString.CopyFromUtf8("list") });
        Assert.Equal((7, "echo:list"), (response.Type, response.Content.ToStringUtf8()));
        // Setting the adapter config forwards BANK_URL. The adapter's DB_CONNECTION_STRING must
        // then equal the gateway's own connection string.
        await gateway.Configuration.SetAdapterConfigAsync(new ConfigRequest { AdapterId = ADAPTER_ID, Config = ByteString.CopyFromUtf8("{\"BANK_URL\":\"https://localhost:2\"}") });
        Assert.Equal("https://localhost:2", gateway.Adapter.Config["BANK_URL"]);
        Assert.Equal(gateway.Config.GetConnectionString(), gateway.Adapter.Config["DB_CONNECTION_STRING"]);
        Assert.Equal(AdapterStatus.Run, (await gateway.Configuration.PingAdapterAsync(new PingAdapterRequest { AdapterId = ADAPTER_ID })).Status);
        // The counter is read before the call so exactly one restart can be attributed to
        // RestartAdapterAsync.
        var restarts = gateway.Adapter.Restarts;
        await gateway.Configuration.RestartAdapterAsync(new RestartAdapterRequest { AdapterId = ADAPTER_ID });
        Assert.Equal(restarts + 1, gateway.Adapter.Restarts);
        Assert.Equal("adapter.zip", (await gateway.Configuration.GetAdapterLogAsync(new LogRequest { AdapterId = ADAPTER_ID })).FileName);

        // Removal must drop the route from both the config reply and the database. After that,
        // pinging the id fails with StatusCode.Unknown.
        await gateway.Configuration.RemoveAdapterConfigAsync(new AdapterConfigRequest { AdapterId = ADAPTER_ID });

        Assert.Empty((await gateway.Configuration.GetGatewayConfigAsync(new Empty())).Routes);
        await using var db = gateway.Database();
        Assert.False(await db.Routes.AnyAsync(r => r.AdapterId == ADAPTER_ID));
        var error = await Assert.ThrowsAsync<RpcException>(() => gateway.Configuration.PingAdapterAsync(new PingAdapterRequest { AdapterId = ADAPTER_ID }).ResponseAsync);
        Assert.Equal(StatusCode.Unknown, error.StatusCode);
    }

    [Fact]
    public async Task Monitoring_ListsTheAdapters_ThenTheGatewayItself()
    {
        await gateway.RegisterAdapterAsync();

        // The monitoring blob deserializes to MonitoringInfoContract entries. Adapters come first
        // and the gateway's own entry comes last, carrying the gateway's version.
        var entries = (await gateway.Requests.GetAdaptersMonitoringAsync(new Empty())).Blob.ToByteArray().ToModel<MonitoringInfoContract[]>();

        Assert.Equal(new[] { "Fake", "Шлюз" }, entries.Select(e => e.MonitoringSource));
        Assert.Equal(new AppInfoService().Version, entries[1].Version);
    }

    /// <summary>
    /// Minimal channel and factory whose channels expose the route's fields and do nothing on send
    /// or request, so ChannelStorageService can run without any network calls.
    /// </summary>
    private sealed class RouteChannel(RouteEntity route) : IChannel, IChannelFactory
    {
        public RouteEntity Route => route;
        public int AdapterId => route.AdapterId;
        public string ExchangeAddress => route.Address;
        public string ConfigAddress => route.Address;
        /// <summary>
        /// Each Create returns a new channel for the given route. The instance passed to the
        /// storage constructor acts only as the factory.
        /// </summary>
        public IChannel Create(RouteEntity r) => new RouteChannel(r);
        public Task SendAsync(IServiceScope scope, IExchangeMessage message, CancellationToken cancellationToken = default) => Task.CompletedTask;
        public Task<AdapterResponse> SendRequestAsync(AdapterRequest request, CancellationToken cancellationToken = default) => Task.FromResult(new AdapterResponse());
        public void Dispose() { }
    }

    [Fact]
    public async Task Routes_AreListedWhileAdaptersRegisterAgain()
    {
        // The storage is built directly, with the host's unit-of-work factory and an empty config,
        // so it runs apart from the gateway's own instance.
        var storage = new ChannelStorageService(gateway.Host.Services.GetRequiredService<IUnitOfWorkFactory>(),
            new ConfigBase(Tests.Adapter.AdapterTestDb.WriteConfig("{}")), new RouteChannel(new RouteEntity()));
        async Task RegisterAsync(int from, int count)
        {
            for (var i = from; i < from + count; i++)
            {
                // AdapterId is i % 50, so ids 0 to 49 repeat. For example i = 73 updates adapter
                // 23 rather than adding a new route.
                await storage.AddOrUpdateAsync(new RouteEntity { AdapterId = i % 50, Address = "https://localhost", Title = $"{i}" });
            }
        }

        await RegisterAsync(0, 50);
        // 5000 updates run on a worker thread while this loop keeps reading. Every read must see
        // exactly 50 routes, so listing may never observe a route missing or duplicated
        // mid-update.
        var registering = Task.Run(() => RegisterAsync(50, 5000));
        while (!registering.IsCompleted)
        {
            Assert.Equal(50, storage.GetRoutes().Length);
        }
        // Awaiting the task surfaces any exception thrown during the concurrent registrations.
        await registering;
    }

    /// <summary>
    /// Queue that records the token it was started with and then runs until that token is
    /// cancelled.
    /// </summary>
    private sealed class RecordingQueue : ISendQueueService
    {
        public TaskCompletionSource<CancellationToken> Started { get; } = new();

        public Task StartAsync(CancellationToken cancellationToken = default)
        {
            Started.SetResult(cancellationToken);
            // A delay of Timeout.Infinite completes only through cancellation, so StartAsync stays
            // pending until the host stops it.
            return Task.Delay(Timeout.Infinite, cancellationToken);
        }

        public void Enqueue(OutboxMessageEntity message) { }
    }

    [Fact]
    public async Task SendQueue_StopsWithTheHost()
    {
        var queue = new RecordingQueue();
        var hosted = new HostedSendService(queue);

        // The recorded token must be cancelled by StopAsync; otherwise the queue would keep
        // running after the host stops.
        await hosted.StartAsync(CancellationToken.None);
        var token = await queue.Started.Task;
        await hosted.StopAsync(CancellationToken.None);

        Assert.True(token.IsCancellationRequested);
    }
}
