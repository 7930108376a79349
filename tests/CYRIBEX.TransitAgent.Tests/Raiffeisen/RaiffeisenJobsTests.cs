/*
 * Integration tests that run the adapter's services, registered as AdapterFactory does, against a
 * real PostgreSQL database and an in-process bank server. They cover sign-in, statement import,
 * payment status requests and the release of a user after failed bank calls. The fixture builds
 * the schema, the bank server, a config file and the service provider once for the whole
 * collection, and sends gateway requests through the request strategy of their type. Every test
 * returns at once when TRANSIT_TEST_DB is unset. Tests share the bank's state and the signed-in
 * user's rows, so they run in one non-parallel collection and rewind payment state before relying
 * on it.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Adapter.Exceptions;
using CYRIBEX.TransitAgent.Adapter.Interfaces;
using CYRIBEX.TransitAgent.Common.Contracts.Adapter;
using CYRIBEX.TransitAgent.Common.Enums;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http.Enums;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Message;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Status.Processors.RegularPayment;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Adapter;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Adapter.Requests;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Auth;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Common;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Enums;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Statements;
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Npgsql;
using RaiffeisenBank;

namespace CYRIBEX.TransitAgent.Tests.Raiffeisen;

// The adapter's services as AdapterFactory registers them, on the TRANSIT_TEST_DB database (schema raiffeisen,
// made anew by the migrations), against the bank stand-in on a free port whose access tokens last one second, so
// that calls made later go through the token refresh. The organisation's client is created through the 002
// credentials request, as the gateway forwards it.
public sealed class RaiffeisenFixture : IAsyncLifetime
{
    /// <summary>
    /// When this is null, InitializeAsync does nothing and every test returns early, so the suite
    /// passes without a database.
    /// </summary>
    public static string? ConnectionString => Environment.GetEnvironmentVariable("TRANSIT_TEST_DB");

    private WebApplication? _bank;
    public ServiceProvider Services { get; private set; } = default!;
    public int Port { get; private set; }

    public async Task InitializeAsync()
    {
        // On this early return, Services stays null, which DisposeAsync checks for.
        if (ConnectionString == null)
            return;
        await using (var connection = new NpgsqlConnection(ConnectionString))
        {
            await connection.OpenAsync();
            // Dropping the schema with CASCADE before migrating means every run starts from empty
            // tables, so rows from an earlier run cannot change the counts the tests assert.
            await new NpgsqlCommand("DROP SCHEMA IF EXISTS raiffeisen CASCADE", connection).ExecuteNonQueryAsync();
        }
        // The unit of work is disposed as soon as the migrations are applied; the services use
        // their own.
        using (var unitOfWork = new UnitOfWork(new DataContext(ConnectionString)))
            await unitOfWork.MigrateAsync();

        // Port 0 makes the system pick a free port. The listener is stopped at once so that the
        // bank server can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        // With a one-second access-token life, a bank call made more than a second after sign-in
        // must go through the token refresh first.
        _bank = BankServer.Build(BankOptions.Parse(["--port", Port.ToString(), "--access-token-seconds", "1"]));
        await _bank.StartAsync();

        // A uniquely named temporary directory keeps this config file apart from other runs.
        var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "raiffeisen-tests-" + Guid.NewGuid().ToString("N")));
        var path = Path.Combine(dir.FullName, "config.json");
        var bankUrl = $"http://127.0.0.1:{Port}";
        // The service URL and the auth URL both point at the same local bank server.
        File.WriteAllText(path, new JObject
        {
            ["CONFIGURATION_PORT"] = "0", ["DB_CONNECTION_STRING"] = ConnectionString, ["CLIENT_SERVICE_URL"] = bankUrl,
            ["CLIENT_AUTH_SERVICE_URL"] = bankUrl, ["CLIENT_REDIRECT_URI"] = "https://localhost/callback", ["CLIENT_SCOPE"] = "openid"
        }.ToString());
        IConfigBase config = new ConfigBase(path);
        var services = new ServiceCollection();
        services.AddSingleton(config);
        // This is the adapter's own registration, so the strategies, repositories and API client
        // under test are the real ones.
        AdapterFactory.ConfigureServices(services, config);
        Services = services.BuildServiceProvider();

        // The organisation's client must exist before any sign-in, and its client id is the one
        // SignInUrlAsync asks with.
        await RequestAsync(AdapterRequestType.OrganizationCredentialsCreateRequest, new OrganizationCredentialsUpsertRequestContent
        {
            ClientId = "transit-client",
            Payload = JObject.FromObject(new { clientId = "transit-client", clientSecret = "transit-secret", description = "ООО Ромашка" })
        });
    }

    public async Task DisposeAsync()
    {
        // Both checks are needed because InitializeAsync may have returned before creating
        // anything.
        if (_bank != null)
            await _bank.DisposeAsync();
        if (Services != null)
            await Services.DisposeAsync();
    }

    /// <summary>A gateway request through the adapter's request strategy of its type.</summary>
    public async Task<AdapterRequestContent> RequestAsync(AdapterRequestType type, object content)
    {
        // A new scope for each request gives each strategy its own scoped services, as separate
        // gateway requests would have.
        using var scope = Services.CreateScope();
        // Single throws unless exactly one registered strategy handles the type.
        var strategy = scope.ServiceProvider.GetServices<IRequestProcessStrategy>().Single(s => s.Type == type);
        return (AdapterRequestContent)await strategy.ExecuteAsync(content.ToBlob());
    }

    public async Task<string> SignInUrlAsync() =>
        (await RequestAsync(AdapterRequestType.AuthCodeUrlRequest, new AdapterAuthCodeUrlRequestContent { ClientId = "transit-client" }))
        .ConvertContent<AdapterAuthCodeUrlResponseContent>().Url;

    /// <summary>The bank's redirect with a code, as the browser is sent it from the sign-in address.</summary>
    public static async Task<string> RedirectAsync(string url)
    {
        // Redirects are not followed, so the Location header carrying the code and state can be
        // read directly.
        using var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        return (await browser.GetAsync(url)).Headers.Location!.ToString();
    }

    /// <summary>Sign-in: the sign-in address, the bank's redirect with the code, and the code's exchange.</summary>
    public async Task<RaiffeisenExchangeMessage> SignInAsync(string? url = null)
    {
        // Passing a URL lets a test reuse one sign-in address, for example after a refused code.
        var redirect = await RedirectAsync(url ?? await SignInUrlAsync());
        var response = await RequestAsync(AdapterRequestType.AuthCodeRequest, new AdapterAuthCodeRequestContent { Query = redirect });
        Assert.Equal(AdapterRequestType.AuthCodeResponse, response.Type);
        return response.Content.ToModel<RaiffeisenExchangeMessage>();
    }

    /// <summary>
    /// Each call makes a new context, so reads see what other scopes have saved rather than cached
    /// entities.
    /// </summary>
    public UnitOfWork NewUnitOfWork() => new(new DataContext(ConnectionString));

    /// <summary>
    /// Gives tests direct access to the bank server's in-memory messages and payments.
    /// </summary>
    public Bank Bank => _bank!.Services.GetRequiredService<Bank>();

    /// <summary>A payment's status asked from the start: the user's status requests for it are removed and the bank's
    /// payments go back to their first step. Returns the user's id.</summary>
    public async Task<int> ForgetPaymentStatusAsync(string hash, string msgId)
    {
        // Setting Step to 0 rewinds the bank's per-read progression, so the next reads start at
        // pending again. Single throws if the bank holds no message with this MsgId.
        foreach (var payment in _bank!.Services.GetRequiredService<Bank>().Messages.Single(m => m.MsgId == msgId).Payments)
            payment.Step = 0;
        using var unitOfWork = NewUnitOfWork();
        var userId = (await unitOfWork.UserRepository.GetEntityAsync(u => u.Hash == hash))!.Id;
        // The requests are loaded with ChildStatusRequests so that the children are tracked
        // together with the parents being removed.
        unitOfWork.StatusRequestRepository.RemoveRange((await unitOfWork.StatusRequestRepository.GetEntitiesAsync(
            predicate: s => s.UserId == userId && s.ExternalId == msgId, includeProperties: ["ChildStatusRequests"])).ToArray());
        await unitOfWork.SaveAsync();
        return userId;
    }

    /// <summary>Request 13 for a payment message, answered with its package status.</summary>
    public async Task<PackageStatus> PaymentStatusAsync(string hash, string externalId, RaiffeisenMessageType type)
    {
        // The answer comes as a TransitMessage wrapping a GetPaymentStatusResponse, whose content
        // is the PackageStatus.
        var response = await RequestAsync(AdapterRequestType.MessageStatusRequest,
            new MessageStatusRequestContent { ExternalId = externalId, Type = type, UserHash = hash });
        Assert.Equal(AdapterRequestType.TransitMessage, response.Type);
        var message = response.Content.ToModel<RaiffeisenExchangeMessage>();
        Assert.Equal(RaiffeisenMessageType.GetPaymentStatusResponse, message.MessageType);
        return message.MessageContent.ToModel<PackageStatus>();
    }
}

/// <summary>
/// One fixture instance is shared by every test in the collection, and those tests never run in
/// parallel.
/// </summary>
[CollectionDefinition("RaiffeisenDb", DisableParallelization = true)]
public class RaiffeisenDbCollection : ICollectionFixture<RaiffeisenFixture>;

[Collection("RaiffeisenDb")]
public class RaiffeisenJobsTests(RaiffeisenFixture fixture)
{
    /// <summary>
    /// Formats each child as number:status, joined with commas, for a single comparison.
    /// </summary>
    private static string Children(PackageStatus s) => string.Join(",", s.ChildStatuses.Select(c => $"{c.ParentDocumentNumber}:{c.BankStatus}"));

    [Fact]
    public async Task SignInWithAuthorizationCode_StoresTheUserAndItsTokens()
    {
        if (RaiffeisenFixture.ConnectionString == null) return;
        var answer = await fixture.SignInAsync();

        var user = answer.MessageContent.ToModel<UserResponse>();
        // user-1 is the user hash the bank server returns for this sign-in.
        Assert.Equal((RaiffeisenMessageType.AuthUserResponse, "user-1"), (answer.MessageType, answer.UserHash));
        Assert.Equal(("transit-client", "ivanov", "ivanov@example.test"), (user.ClientId, user.Nickname, user.Email));
        using var unitOfWork = fixture.NewUnitOfWork();
        var stored = await unitOfWork.UserRepository.GetEntityAsync(u => u.Hash == "user-1");
        // A stored refresh token is what later calls need once the access token has expired.
        Assert.False(string.IsNullOrEmpty(stored!.RefreshToken));
    }

    [Fact]
    public async Task SignInMistakes_AnswerWithTheReason_AndARefusedCodeLeavesTheSignInOpen()
    {
        if (RaiffeisenFixture.ConnectionString == null) return;
        Task<AdapterException> MistakeAsync(AdapterRequestType type, object content) =>
            Assert.ThrowsAnyAsync<AdapterException>(() => fixture.RequestAsync(type, content));

        // An unknown client id must be refused, with that id quoted in the message.
        Assert.Contains("\"nobody\"", (await MistakeAsync(AdapterRequestType.AuthCodeUrlRequest,
            new AdapterAuthCodeUrlRequestContent { ClientId = "nobody" })).Message);
        // A state no sign-in has issued is refused.
        await MistakeAsync(AdapterRequestType.AuthCodeRequest, new AdapterAuthCodeRequestContent { Query = "code=c&state=unknown" });
        var url = await fixture.SignInUrlAsync();
        // Only the code in a genuine redirect is replaced and the valid state is kept, so the
        // refusal comes from the bank's token exchange (invalid_grant) rather than from the state
        // lookup.
        var wrongCode = Regex.Replace(await RaiffeisenFixture.RedirectAsync(url), "code=[^&]+", "code=mistyped");
        Assert.Contains("invalid_grant", (await MistakeAsync(AdapterRequestType.AuthCodeRequest,
            new AdapterAuthCodeRequestContent { Query = wrongCode })).Message);

        // The same address still works after the refused code, so a failed exchange must not use
        // up its state.
        Assert.Equal("user-1", (await fixture.SignInAsync(url)).UserHash);
    }

    [Fact]
    public async Task StatementRequests_AnswerWithAllTransactionPagesAfterATokenRefresh_AndNotFoundForAnUnknownAccount()
    {
        if (RaiffeisenFixture.ConnectionString == null) return;
        await fixture.SignInAsync();
        string refreshToken;
        int userId;
        using (var unitOfWork = fixture.NewUnitOfWork())
        {
            var user = (await unitOfWork.UserRepository.GetEntityAsync(u => u.Hash == "user-1"))!;
            (refreshToken, userId) = (user.RefreshToken, user.Id);
            // One account the bank does not know and one it does, both with yesterday's statement
            // date.
            foreach (var (number, account) in new[] { ("ST-UNKNOWN", "40702810000000009999"), ("ST-1", "40702810900000000001") })
            {
                await unitOfWork.RequestMessageRepository.AddAsync(new RequestMessageEntity
                {
                    DocumentNumber = number,
                    MessageType = RaiffeisenMessageType.StatementRequest,
                    Content = new StatementRequest { AccountNumber = account, StatementDate = DateTime.Today.AddDays(-1) }.ToBlob(),
                    UserId = userId,
                    Status = MessageStatus.ReceivedOnAdapter
                });
            }
            await unitOfWork.SaveAsync();
        }
        // 1.5 seconds leaves a margin past the one-second token life set in the fixture.
        await Task.Delay(1500); // the access token expires

        // WaitAsync limits the import pass to 60 seconds, so a hang fails the test instead of
        // stalling the run.
        await new MessageImportService(fixture.Services.GetRequiredService<IServiceScopeFactory>()).ProcessAsync()
            .WaitAsync(TimeSpan.FromSeconds(60));

        using var check = fixture.NewUnitOfWork();
        var messages = (await check.RequestMessageRepository.GetEntitiesAsync(predicate: m => m.DocumentNumber!.StartsWith("ST-"),
            includeProperties: ["Response"])).ToDictionary(m => m.DocumentNumber!);
        Assert.All(messages.Values, m => Assert.Equal(MessageStatus.ReadyToSendFromAdapter, m.Status));
        var unknown = messages["ST-UNKNOWN"].Response!.Content.ToModel<CommonStatus>();
        // The unknown account is answered with a common status of Rejected, not with a statement.
        Assert.Equal((RaiffeisenMessageType.Status, BankStatus.Rejected), (messages["ST-UNKNOWN"].Response!.MessageType, unknown.BankStatus));
        var statement = JObject.Parse(Encoding.UTF8.GetString(messages["ST-1"].Response!.Content));
        Assert.Equal(RaiffeisenMessageType.StatementResponse, messages["ST-1"].Response!.MessageType);
        // 1001 is the number of transactions the bank holds for this account, so all of them must
        // have been gathered into one answer.
        Assert.Equal(("40702810900000000001", 1001), ((string)statement["AccountNumber"]!, ((JArray)statement["transactions"]!).Count));
        // A changed refresh token shows that the import went through a token refresh.
        Assert.NotEqual(refreshToken, (await check.UserRepository.GetEntityAsync(u => u.Id == userId))!.RefreshToken);
    }

    [Fact]
    public async Task PaymentMessages_RecordTheirStatusRequest_ThatMessageStatusRequestsAnswerWithRubleFullAndCurrencyIndividualStatus()
    {
        if (RaiffeisenFixture.ConnectionString == null) return;
        var hash = (await fixture.SignInAsync()).UserHash;
        // Earlier tests may have moved this message on at the bank, so it is rewound and its
        // stored status requests are removed.
        var userId = await fixture.ForgetPaymentStatusAsync(hash, "RUB-MSG-0001");
        using (var unitOfWork = fixture.NewUnitOfWork())
        {
            // RUB-MSG-0001 is stored twice, to check that the import pass adds no second status
            // request for a message that was sent twice.
            foreach (var payment in new[]
                     {
                         Pain002Tests.Pain001("RUB-MSG-0001", "RUB-MSG-0001", "RUB-MSG-0001-1", "RUB-MSG-0001-2"),
                         Pain002Tests.Pain001("RUB-MSG-0001", "RUB-MSG-0001", "RUB-MSG-0001-1", "RUB-MSG-0001-2"),
                         Pain002Tests.Pain001("RUB-MSG-0002", "RUB-MSG-0002", "RUB-MSG-0002-1", "RUB-MSG-0002-2"),
                         Pain002Tests.Pain001("CUR-MSG-0001", "CUR-MSG-0001", "CUR-MSG-0001-1")
                     })
            {
                payment.UserId = userId;
                payment.Status = MessageStatus.ReceivedOnAdapter;
                // The CUR- message is switched to the currency payment type; the others keep the
                // type Pain001 gives them.
                payment.MessageType = payment.DocumentNumber!.StartsWith("CUR") ? RaiffeisenMessageType.CurrencyPaymentRequest : payment.MessageType;
                await unitOfWork.RequestMessageRepository.AddAsync(payment);
            }
            await unitOfWork.SaveAsync();
        }

        Task<PackageStatus> StatusAsync(string externalId, RaiffeisenMessageType type) => fixture.PaymentStatusAsync(hash, externalId, type);

        // A status asked before the import pass makes the status request from the stored message, and the import pass
        // (of the message sent twice) makes no second one.
        var first = await StatusAsync("RUB-MSG-0001", RaiffeisenMessageType.PaymentRequest);
        Assert.Equal((BankStatus.Pending, "RUB-MSG-0001-1:Pending,RUB-MSG-0001-2:Pending"), (first.BankStatus, Children(first)));

        // A payment message is taken in with no answer to the terminal.
        await new MessageImportService(fixture.Services.GetRequiredService<IServiceScopeFactory>()).ProcessAsync();
        using (var unitOfWork = fixture.NewUnitOfWork())
        {
            var payments = await unitOfWork.RequestMessageRepository.GetEntitiesAsync(predicate: m => m.DocumentNumber!.Contains("-MSG-") && m.MessageType != RaiffeisenMessageType.StatusRequest,
                includeProperties: ["Response"]);
            // Payment messages end as ProcessedOnAdapter with no response row.
            Assert.All(payments, m => Assert.Equal((MessageStatus.ProcessedOnAdapter, null), (m.Status, m.Response)));
        }

        // A group rejection is spread to every payment.
        var rejected = await StatusAsync("RUB-MSG-0002", RaiffeisenMessageType.PaymentRequest);
        Assert.Equal((BankStatus.Rejected, "RUB-MSG-0002-1:Rejected,RUB-MSG-0002-2:Rejected"), (rejected.BankStatus, Children(rejected)));
        // The message starts with the rejection reason the bank holds for this group.
        Assert.StartsWith("Подпись не прошла проверку", rejected.Message);
        // The final status is answered again as it was the first time.
        Assert.Equal(Encoding.UTF8.GetString(rejected.ToBlob()),
            Encoding.UTF8.GetString((await StatusAsync("RUB-MSG-0002", RaiffeisenMessageType.PaymentRequest)).ToBlob()));

        // The bank moves the payments on with every read: pending (above), in process, then one accepted and one rejected.
        Assert.Equal(BankStatus.AcceptedSettlementInProcess, (await StatusAsync("RUB-MSG-0001", RaiffeisenMessageType.PaymentRequest)).BankStatus);
        // This is the third read of RUB-MSG-0001, after pending and in process.
        var last = await StatusAsync("RUB-MSG-0001", RaiffeisenMessageType.PaymentRequest);
        Assert.Equal((BankStatus.PartiallyAccepted, "RUB-MSG-0001-1:Accepted,RUB-MSG-0001-2:Rejected"), (last.BankStatus, Children(last)));

        // The currency group is still pending, so the payment's own status is asked for and answered.
        var currency = await StatusAsync("CUR-MSG-0001", RaiffeisenMessageType.CurrencyPaymentRequest);
        // The expected operation date is yesterday's.
        Assert.Equal((BankStatus.AcceptedSettlementInProcess, DateTime.Today.AddDays(-1)), (currency.BankStatus, currency.OperationDate));

        using var check = fixture.NewUnitOfWork();
        var stored = await check.StatusRequestRepository.GetEntitiesAsync(includeProperties: ["ChildStatusRequests"]);
        // Count is the number of reads recorded against a request: three for RUB-MSG-0001 and one
        // for RUB-MSG-0002, whose repeated read does not raise it. A single row for RUB-MSG-0001
        // shows that the duplicate message added none.
        Assert.Equal(["CUR-MSG-0001:AcceptedSettlementInProcess:1", "RUB-MSG-0001:PartiallyAccepted:3", "RUB-MSG-0002:Rejected:1"],
            stored.OrderBy(s => s.ExternalId).Select(s => $"{s.ExternalId}:{s.Status}:{s.Count}"));
        Assert.Equal(["Accepted", "Rejected"], stored.Single(s => s.ExternalId == "RUB-MSG-0001").ChildStatusRequests!
            .OrderBy(c => c.ExternalId).Select(c => c.Status.ToString()));
    }

    [Fact]
    public async Task GroupRejection_IsStoredForEveryPayment_AlsoOfAMessageWithOnePayment()
    {
        if (RaiffeisenFixture.ConnectionString == null) return;
        var hash = (await fixture.SignInAsync()).UserHash;
        // Adds a message with a single payment, rejected for the whole group with the signature
        // reason.
        fixture.Bank.Messages.Add(new HeldMessage("RUB-MSG-0003", "user-1", false, DateTime.Today, "Подпись не прошла проверку",
            [new HeldPayment("RUB-MSG-0003-1", "", "RJCT")]));
        // One message with two payments and one with a single payment, to show that group
        // rejection reaches every child in both cases.
        foreach (var (msgId, payments) in new[] { ("RUB-MSG-0002", new[] { "RUB-MSG-0002-1", "RUB-MSG-0002-2" }), ("RUB-MSG-0003", new[] { "RUB-MSG-0003-1" }) })
        {
            var userId = await fixture.ForgetPaymentStatusAsync(hash, msgId);
            using (var scope = fixture.Services.CreateScope())
            {
                // The request is made directly through the processor. Saving through the
                // IUnitOfWork of the same scope is what persists it.
                await scope.ServiceProvider.GetRequiredService<IRegularPaymentDocumentStatusProcessor>().CreateStatusRequestAsync(userId,
                    Pain002Tests.Pain001(msgId, msgId, payments));
                await scope.ServiceProvider.GetRequiredService<IUnitOfWork>().SaveAsync();
            }

            var status = await fixture.PaymentStatusAsync(hash, msgId, RaiffeisenMessageType.PaymentRequest);
            Assert.Equal(string.Join(",", payments.Select(p => p + ":Rejected")), Children(status));
            using (var check = fixture.NewUnitOfWork())
                Assert.Equal(payments.Select(_ => BankStatus.Rejected), (await check.StatusRequestRepository.GetEntityAsync(
                    s => s.UserId == userId && s.ExternalId == msgId, ["ChildStatusRequests"]))!.ChildStatusRequests!.Select(c => c.Status));
            // Cleared again so that later tests do not find these rejected requests.
            await fixture.ForgetPaymentStatusAsync(hash, msgId);
        }
    }

    [Fact]
    public async Task BankCall_ThatFailsForAUser_LeavesTheUserFreeForTheNextCall()
    {
        if (RaiffeisenFixture.ConnectionString == null) return;
        var hash = (await fixture.SignInAsync()).UserHash;
        using var scope = fixture.Services.CreateScope();
        var client = scope.ServiceProvider.GetRequiredService<IApiClient>();
        int userId;
        using (var unitOfWork = fixture.NewUnitOfWork())
            userId = (await unitOfWork.UserRepository.GetEntityAsync(u => u.Hash == hash))!.Id;

        // The 10-second cap tells a hang from a failure: a TimeoutException from WaitAsync fails
        // the assertion, while any other exception is expected.
        async Task FailsAsync(Func<Task> call) =>
            Assert.IsNotType<TimeoutException>(await Assert.ThrowsAnyAsync<Exception>(() => call().WaitAsync(TimeSpan.FromSeconds(10))));

        // An unknown user (the token lookup fails) and a path the bank does not serve (the request fails), twice each.
        foreach (var (user, path) in new[] { (-1, "accounts"), (userId, "no/such/path"), (-1, "accounts"), (userId, "no/such/path") })
        {
            await FailsAsync(() => client.GetWithAccessTokenAsync(path, user, new RequestMessageEntity()));
            await FailsAsync(() => client.PostWithAccessTokenAsync(path, [], ContentType.Json, user, new RequestMessageEntity()));
        }
    }

    [Fact]
    public async Task MessageStatusRequest_GoesOnWithTheEarliestStatusRequest_WhenTheImportPassAndARequestMadeOneEach()
    {
        if (RaiffeisenFixture.ConnectionString == null) return;
        var hash = (await fixture.SignInAsync()).UserHash;
        var userId = await fixture.ForgetPaymentStatusAsync(hash, "RUB-MSG-0001");
        // The import strategy's status request and request 13's, as both make it when they look in the same instant.
        for (var i = 0; i < 2; i++)
        {
            using var scope = fixture.Services.CreateScope();
            await scope.ServiceProvider.GetRequiredService<IRegularPaymentDocumentStatusProcessor>().CreateStatusRequestAsync(userId,
                Pain002Tests.Pain001("RUB-MSG-0001", "RUB-MSG-0001", "RUB-MSG-0001-1", "RUB-MSG-0001-2"));
            await scope.ServiceProvider.GetRequiredService<IUnitOfWork>().SaveAsync();
        }

        // Three reads move the bank's payments on one step each: pending, then in process, then
        // one accepted and one rejected.
        Assert.Equal(BankStatus.Pending, (await fixture.PaymentStatusAsync(hash, "RUB-MSG-0001", RaiffeisenMessageType.PaymentRequest)).BankStatus);
        Assert.Equal(BankStatus.AcceptedSettlementInProcess,
            (await fixture.PaymentStatusAsync(hash, "RUB-MSG-0001", RaiffeisenMessageType.PaymentRequest)).BankStatus);
        var last = await fixture.PaymentStatusAsync(hash, "RUB-MSG-0001", RaiffeisenMessageType.PaymentRequest);
        Assert.Equal((BankStatus.PartiallyAccepted, "RUB-MSG-0001-1:Accepted,RUB-MSG-0001-2:Rejected"), (last.BankStatus, Children(last)));

        using var check = fixture.NewUnitOfWork();
        // Ordered by Id, the earliest request takes all three reads and the final status, while
        // the later duplicate stays Default with a count of 0.
        Assert.Equal(["PartiallyAccepted:3", "Default:0"], (await check.StatusRequestRepository.GetEntitiesAsync(
                predicate: s => s.UserId == userId && s.ExternalId == "RUB-MSG-0001", orderBy: q => q.OrderBy(s => s.Id)))
            .Select(s => $"{s.Status}:{s.Count}"));
    }
}
