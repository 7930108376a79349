/*
 * Tests the IxraRix adapter in two groups: model helpers that need nothing else, and the adapter
 * end to end through IxraRixFixture in the "AdapterDb" collection. The end-to-end tests play the
 * gateway. DeliverAsync hands in a RalmebexExchangeMessage through
 * AdapterMessageGrpcService.SendMessage, and ProcessAsync runs one MessageImportService pass to
 * send it to the bank. RepliesAsync reads what the gateway would fetch, and PollAsync runs one
 * StatusRequestService pass over the outstanding status requests. Every helper opens its own
 * scope, and results are found by a fresh GUID document number, because the fixture's data builds
 * up across tests.
 */
using System.Text;
using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Adapter.Exceptions;
using CYRIBEX.TransitAgent.Common.Contracts.Adapter;
using CYRIBEX.TransitAgent.Common.Enums;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Gateway.Services.Grpc.Message;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Authorization;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Blocker;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Grpc;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Message;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Message.Helpers;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Scheduler;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Status;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Adapter;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Common;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Extensions;
using CYRIBEX.TransitAgent.Tests.Adapter;
using Google.Protobuf;
using Microsoft.Extensions.DependencyInjection;

namespace CYRIBEX.TransitAgent.Tests.IxraRix;

public class IxraRixModelTests
{
    [Fact]
    public void StatusResponse_IsRejectedDocumentSendingResult_WithTheStatus()
    {
        // Even for a Processed status, the status response is expected to use
        // RejectedDocumentSendingResult as its message type.
        var response = MessageStatusHelper.CreateStatusResponse("D-1", BankStatus.Processed, "text");

        Assert.Equal(RalmebexMessageType.RejectedDocumentSendingResult, response.MessageType);
        var status = response.Content.ToModel<CommonStatus>();
        Assert.Equal(("D-1", BankStatus.Processed, "text"), (status.ParentDocumentNumber, status.BankStatus, status.Message));
    }

    /// <summary>
    /// Processed, Rejected, Deleted and Corrected count as final, while Accepted, Processing and
    /// Received do not.
    /// </summary>
    [Theory]
    [InlineData(BankStatus.Processed, true)]
    [InlineData(BankStatus.Rejected, true)]
    [InlineData(BankStatus.Deleted, true)]
    [InlineData(BankStatus.Corrected, true)]
    [InlineData(BankStatus.Accepted, false)]
    [InlineData(BankStatus.Processing, false)]
    [InlineData(BankStatus.Received, false)]
    public void IsFinalStatus(BankStatus status, bool final) => Assert.Equal(final, status.IsFinalStatus());
}

/// <summary>
/// Joining the "AdapterDb" collection keeps this class from running in parallel with other classes
/// in that collection that use the same test database.
/// </summary>
[Collection("AdapterDb")]
public class IxraRixAdapterTests(IxraRixFixture fixture) : IClassFixture<IxraRixFixture>
{
    [Fact]
    public async Task SignIn_WithClientSignature_StoresTheBankUser()
    {
        // The primary token reply also reports the credential's auth mode, which is ClientSigning
        // for ClientId.
        var primary = (await fixture.RequestAsync(AdapterRequestType.GetAapterPrimaryTokenRequest,
            new { IxraRixFixture.ClientId })).Content.ToModel<AdapterPrimaryTokenResponseContent>();
        Assert.Equal((int)AuthMode.ClientSigning, primary.AuthMode);

        // The client's signature is sent as base64 text together with the primary token it signs.
        var reply = await fixture.RequestAsync(AdapterRequestType.PrimaryTokenSignatureRequest,
            new { IxraRixFixture.ClientId, primary.PrimaryToken, Signature = "c2lnbmF0dXJl" });

        Assert.Equal(AdapterRequestType.PrimaryTokenSignatureResponse, reply.Type);
        var message = reply.Content.ToModel<RalmebexExchangeMessage>();
        Assert.Equal(RalmebexMessageType.AuthorizationSuccess, message.MessageType);
        // The success message carries the credential's HeadClientId, seeded as "head".
        Assert.Equal("head", message.MessageContent.ToModel<CYRIBEX.TransitAgent.Integration.IxraRix.Model.Auth.UserResponse>().HeadClientId);
        // The stored user is linked back to its credential through
        // OrganizationCredentialsClientId.
        Assert.Equal(IxraRixFixture.ClientId, (await fixture.UserAsync(message.UserHash)).OrganizationCredentialsClientId);
    }

    [Fact]
    public async Task SignIn_WithServerSigning_SignsWithTheCertificate_OnlyForServerSideCredentials()
    {
        // Neither a primary token nor a signature is sent: for a server-side credential the
        // adapter has to produce both itself.
        var reply = await fixture.RequestAsync(AdapterRequestType.PrimaryTokenSignatureRequest,
            new { ClientId = IxraRixFixture.ServerClientId });

        // The bank names the user after the certificate that signed the primary token.
        Assert.Equal(fixture.CertificateSerial.ToLowerInvariant(), reply.Content.ToModel<RalmebexExchangeMessage>().UserHash);
    }

    [Fact]
    public async Task SignIn_WhoseRecordCannotBeSaved_LeavesTheUserFreeForLaterCalls()
    {
        // A first sign-in creates a stored user, and a second primary token prepares the attempt
        // that is meant to fail.
        var user = await fixture.UserAsync(await fixture.SignInAsync());
        var primary = (await fixture.RequestAsync(AdapterRequestType.GetAapterPrimaryTokenRequest,
            new { IxraRixFixture.ClientId })).Content.ToModel<AdapterPrimaryTokenResponseContent>();
        using (var scope = fixture.Services.CreateScope())
        {
            // A second organisation with a stored client id makes the sign-in's save fail.
            await scope.ServiceProvider.GetRequiredService<IUnitOfWork>().OrganizationCredentialsRepository.AddAsync(
                new OrganizationCredentialsEntity { ClientId = IxraRixFixture.NoCertificateClientId, ClientSecret = "secret" });
            // ThrowsAnyAsync accepts any exception type, since only the failure itself matters
            // here.
            await Assert.ThrowsAnyAsync<Exception>(() => scope.ServiceProvider.GetRequiredService<IAuthorizationService>()
                .AuthorizeAsync(new AdapterPrimaryTokenSignatureContent
                {
                    ClientId = IxraRixFixture.ClientId, PrimaryToken = primary.PrimaryToken, Signature = "c2lnbmF0dXJl"
                }));
        }

        // If the failed attempt had left the user blocked, BlockAsync would not complete and
        // WaitAsync would throw after 10 seconds. Unblocking afterwards frees the user for other
        // tests.
        var blocking = fixture.Services.GetRequiredService<BlockingUserCollection>();
        await blocking.BlockAsync(user.Id).WaitAsync(TimeSpan.FromSeconds(10));
        blocking.Unblock(user.Id);
    }

    /// <summary>
    /// The cases are an unknown client at either step, a missing signature for a client-signing
    /// credential, and a server-side credential whose serial matches no certificate.
    /// </summary>
    [Theory]
    [InlineData(AdapterRequestType.GetAapterPrimaryTokenRequest, "no-such-client", "c2ln", "Organization credential not found")]
    [InlineData(AdapterRequestType.PrimaryTokenSignatureRequest, "no-such-client", "c2ln", "Organization credential not found")]
    [InlineData(AdapterRequestType.PrimaryTokenSignatureRequest, IxraRixFixture.ClientId, null, "Server-side authorization is not available")]
    [InlineData(AdapterRequestType.PrimaryTokenSignatureRequest, IxraRixFixture.NoCertificateClientId, null, "no certificate with serial number")]
    public async Task SignInMistake_IsAnsweredWithItsReason(AdapterRequestType type, string clientId, string? signature, string reason)
    {
        // Every case reaches the caller as RequestProcessStrategyException, and its reason is
        // matched as a case-insensitive substring.
        var error = await Assert.ThrowsAsync<RequestProcessStrategyException>(() =>
            fixture.RequestAsync(type, new { clientId, primaryToken = "t", signature }));

        Assert.Contains(reason, error.Message, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Each message type is paired with its pack type. Unsigned packs are rejected with the bank's
    /// text, as in the last case.
    /// </summary>
    [Theory]
    [InlineData(RalmebexMessageType.PI001, 2, true, RalmebexMessageType.ExportContractResponse, null)]
    [InlineData(RalmebexMessageType.PI015, 43, true, RalmebexMessageType.ExportContractResponse, null)]
    [InlineData(RalmebexMessageType.BE031, 1, true, RalmebexMessageType.ExportContractResponse, null)]
    [InlineData(RalmebexMessageType.PI001, 2, false, RalmebexMessageType.RejectedDocumentSendingResult, "Пакет не подписан")]
    public async Task DocumentPack_GoesToTheBank_AndTheReplyToTheGateway(RalmebexMessageType type, int packType, bool signed,
        RalmebexMessageType replyType, string? bankText)
    {
        // Client id 1001 matches the Id the fixture gives its bank clients.
        var reply = await SendAsync(type, Pack(packType, new { client = new { id = 1001 }, items = new[] { new { subject = "S" } } }, signed));

        Assert.Equal(replyType, reply.MessageType);
        var status = reply.MessageContent.ToModel<ApiIdResponse>();
        // An accepted pack gets Sent status and a numeric ApiId. It also gets a status-request row
        // keyed by message type and ApiId, so the poller will follow it up.
        if (bankText == null)
        {
            Assert.Equal(BankStatus.Sent, status.BankStatus);
            Assert.True(long.TryParse(status.ApiId, out _));
            Assert.Contains(await StatusRequestsAsync(), r => r == (type, status.ApiId));
        }
        else
        {
            Assert.Equal((BankStatus.Rejected, bankText), (status.BankStatus, status.Message));
        }
    }

    [Theory]
    [InlineData(RalmebexMessageType.ExportStatementRequest, 4)]
    [InlineData(RalmebexMessageType.ExportLetterRequest, 6)]
    [InlineData(RalmebexMessageType.AccountInfosRequest, 21)]
    public async Task Request_IsAcceptedByTheBank_AndItsStatusIsToBeAsked(RalmebexMessageType type, int packType)
    {
        // These requests are sent unsigned, and the bank still accepts them.
        var hash = await fixture.SignInAsync();
        var documentNumber = await DeliverAsync(type, hash, Pack(packType,
            new { filter = new { accountNumber = IxraRixFixture.Account }, clientIds = new[] { 1001 } }, false));

        var message = await ProcessAsync(documentNumber);

        // After the import pass the message sits in OnFrameStation with no response yet; any
        // answer has to come later through status polling.
        Assert.Equal((MessageStatus.OnFrameStation, null), (message.Status, message.Response));
        Assert.Contains(await StatusRequestsAsync(), r => r.Type == type && long.TryParse(r.ApiId, out _));
    }

    [Theory]
    [InlineData(RalmebexMessageType.ExportStatementRequest, 4, "2020-01-01", RalmebexMessageType.StatementResponse, "payload")]
    [InlineData(RalmebexMessageType.ExportLetterRequest, 6, "2020-01-01", RalmebexMessageType.FromBankLetterResponse, "payload")]
    [InlineData(RalmebexMessageType.AccountInfosRequest, 21, "2020-01-01", RalmebexMessageType.AccountInfosResponse, "7701234567")]
    [InlineData(RalmebexMessageType.ExportStatementRequest, 4, "2031-01-01", RalmebexMessageType.RejectedDocumentSendingResult,
        "Начало периода позже его конца")]
    public async Task StatusPoller_AsksUntilFinal_ThenHandsBackTheResultOrTheRejection(RalmebexMessageType type, int packType,
        string from, RalmebexMessageType replyType, string content)
    {
        // Periods of [0] are set so that each follow-up status request is due at once and
        // consecutive PollAsync calls can reach the bank.
        await fixture.RequestAsync(AdapterRequestType.StatusRequestPeriodsUpdateRequest, new { periodsJson = "[0]" });
        // The last case has a start date after its end date, which the bank rejects with the text
        // given in the test data.
        var documentNumber = await DeliverAsync(type, await fixture.SignInAsync(), Pack(packType, new
        {
            filter = new { accountNumber = IxraRixFixture.Account, dateRange = new { from, to = "2030-01-01" } },
            clientIds = new[] { 1001 }
        }, false));
        await ProcessAsync(documentNumber);

        // The first poll records Accepted, raises Count to 1, and schedules a next request time.
        // The message still has no response at this point.
        await PollAsync();
        var row = await StatusRequestAsync(documentNumber);
        Assert.Equal((BankStatus.Accepted, 1, null), (row.Status, row.Count, (await ProcessAsync(documentNumber)).Response));
        Assert.NotNull(row.NextRequestDateTime);

        // Two more polls reach a final status, and the result or the rejection is handed to the
        // gateway. A cleared NextRequestDateTime shows that polling stopped.
        await PollAsync();
        await PollAsync();
        var reply = (await RepliesAsync()).Single(r => r.Message.DocumentNumber == documentNumber).Message;
        Assert.Equal(replyType, reply.MessageType);
        Assert.Contains(content, Encoding.UTF8.GetString(reply.MessageContent));
        Assert.Null((await StatusRequestAsync(documentNumber)).NextRequestDateTime);
    }

    [Fact]
    public async Task StatusPoller_HandsBackTheLaterBankStatusOfADocument_OnceItsReplyIsCollected()
    {
        // The signed pack is accepted, and its ApiId reply waits for the gateway to collect it.
        var apiIdReply = await SendAsync(RalmebexMessageType.PI001, Pack(2, new { }, true));
        // While that reply is unconfirmed, the poll leaves the status request alone, so Count
        // stays 0.
        await PollAsync();
        Assert.Equal(0, (await StatusRequestAsync(apiIdReply.DocumentNumber)).Count);

        // Confirming the ApiId reply, as the gateway would, lets the next poll ask the bank about
        // the document.
        using (var scope = fixture.Services.CreateScope())
            await Service(scope).SendConfirmations(new RequestMessageConfirmations
            {
                ExternalIds = { (await RepliesAsync()).Single(r => r.Message.DocumentNumber == apiIdReply.DocumentNumber).ExternalId }
            }, new TestCallContext());
        await PollAsync();

        // The later bank status comes back as a StatusResponse holding Accepted.
        var reply = (await RepliesAsync()).Single(r => r.Message.DocumentNumber == apiIdReply.DocumentNumber).Message;
        Assert.Equal(RalmebexMessageType.StatusResponse, reply.MessageType);
        Assert.Equal(BankStatus.Accepted, reply.MessageContent.ToModel<CommonStatus>().BankStatus);
    }

    [Fact]
    public async Task LettersRequest_RejectedByTheBank_IsNotAskedAbout()
    {
        // Type 4 differs from the 6 used for letter requests elsewhere in this file. The bank
        // rejects it, and no status-request row may be created.
        var reply = await SendAsync(RalmebexMessageType.ExportLetterRequest, Pack(4, new { }, false));

        Assert.Equal(BankStatus.Rejected, reply.MessageContent.ToModel<CommonStatus>().BankStatus);
        Assert.Null(await StatusRequestAsync(reply.DocumentNumber));
    }

    [Fact]
    public async Task Statement_ForAnUnknownAccount_IsRejected()
    {
        // The account number matches no bank client's account, and the rejection text comes back
        // in the CommonStatus message.
        var reply = await SendAsync(RalmebexMessageType.ExportStatementRequest,
            Pack(4, new { filter = new { accountNumber = "40702810999999999999" } }, false));

        Assert.Equal("Не найден счёт пользователя", reply.MessageContent.ToModel<CommonStatus>().Message);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task RefusedAccessToken_IsRefreshed_OrTheReplySaysUnauthorized(bool refreshTokenValid)
    {
        // The user's in-memory tokens are replaced by an invalid access token. When
        // refreshTokenValid is false, the refresh token is also replaced both in memory and in the
        // database, so a refresh cannot succeed.
        var hash = await fixture.SignInAsync();
        var user = await fixture.UserAsync(hash);
        await fixture.Services.GetRequiredService<BlockingUserCollection>()
            .UpdateAsync(user.Id, "expired", refreshTokenValid ? user.RefreshToken : "unknown");
        if (!refreshTokenValid)
            await SetRefreshTokenAsync(user.Id, "unknown");

        // The same hash is used so the replaced tokens are the ones sent to the bank.
        var reply = await SendAsync(RalmebexMessageType.PI001, Pack(2, new { }, true), hash);

        // A successful refresh lets the pack through with Sent status and stores a new access
        // token. A failed refresh yields a Rejected reply flagged IsUnauthorizedError and leaves
        // the stored access token unchanged.
        var status = reply.MessageContent.ToModel<ApiIdResponse>();
        Assert.Equal((!refreshTokenValid, refreshTokenValid ? BankStatus.Sent : BankStatus.Rejected),
            (status.IsUnauthorizedError, status.BankStatus));
        Assert.Equal(refreshTokenValid, (await fixture.UserAsync(hash)).AccessToken != user.AccessToken);
    }

    [Fact]
    public async Task RefreshTokenJob_RenewsTheTokens()
    {
        var user = await fixture.UserAsync(await fixture.SignInAsync());

        await fixture.Services.GetRequiredService<ISchedulerService>().AddRefreshTokenJob(user.Id, 1);

        // Polls up to 50 times with 200 ms between checks, about 10 seconds in all, until the
        // stored refresh token changes.
        for (var i = 0; i < 50 && (await fixture.UserAsync(user.Hash)).RefreshToken == user.RefreshToken; i++)
            await Task.Delay(200);
        Assert.NotEqual(user.RefreshToken, (await fixture.UserAsync(user.Hash)).RefreshToken);
    }

    [Fact]
    public async Task Credentials_AndStatusRequestPeriods_ThroughRequestForwarding()
    {
        // An authMode of 1 is expected to appear as ServerSide in the credentials list below.
        await fixture.RequestAsync(AdapterRequestType.OrganizationCredentialsCreateRequest, new
        {
            payload = new { clientId = "new-client", clientSecret = "s", certificateSerialNumber = "01AB", authMode = 1 }
        });
        // The periods go in as JSON text, and the get request below must return the same text.
        await fixture.RequestAsync(AdapterRequestType.StatusRequestPeriodsUpdateRequest, new { periodsJson = "[5,60]" });

        var list = (await fixture.RequestAsync(AdapterRequestType.OrganizationCredentialsListRequest, new { }))
            .Content.ToModel<OrganizationCredentialsResponseContent>();
        Assert.Contains(list.Items, i => i.ClientId == "new-client" && i.AuthMode == (int)AuthMode.ServerSide);
        var periods = await fixture.RequestAsync(AdapterRequestType.StatusRequestPeriodsGetRequest, new { });
        Assert.Contains("[5,60]", periods.Content.ToModel<StatusRequestPeriodsResponseContent>().PeriodsJson);
    }

    /// <summary>
    /// Builds a bank pack: a header with a fresh sourceId and the pack type, the payload, and
    /// either one signature entry or an empty signatures array.
    /// </summary>
    private static object Pack(int type, object payload, bool signed) => new
    {
        header = new { sourceId = Guid.NewGuid().ToString(), type },
        payload,
        signatures = signed ? new[] { new { header = new { algorithmName = "GOST3410-2012-256" }, signature = "c2ln" } } : []
    };

    /// <summary>Delivers a message as the gateway does, lets the dispatcher take it, returns the reply the gateway gets.</summary>
    private async Task<RalmebexExchangeMessage> SendAsync(RalmebexMessageType type, object pack, string? hash = null)
    {
        // Signs in anew when no hash is given.
        var documentNumber = await DeliverAsync(type, hash ?? await fixture.SignInAsync(), pack);
        await ProcessAsync(documentNumber);
        return (await RepliesAsync()).Single(r => r.Message.DocumentNumber == documentNumber).Message;
    }

    /// <summary>The replies the gateway gets, with their external ids.</summary>
    private async Task<(string ExternalId, RalmebexExchangeMessage Message)[]> RepliesAsync()
    {
        using var scope = fixture.Services.CreateScope();
        // The limit of 1000 covers every pending reply, since earlier tests leave many of theirs
        // unconfirmed.
        var replies = await Service(scope).GetMessages(new ResponsesRequest { Limit = 1000 }, new TestCallContext());
        return replies.Envelopes.Select(e => (e.ExternalId, e.Content.ToByteArray().ToModel<RalmebexExchangeMessage>())).ToArray();
    }

    /// <summary>
    /// A new StatusRequestService built from the provider runs exactly one polling pass.
    /// </summary>
    private Task PollAsync() => ActivatorUtilities.CreateInstance<StatusRequestService>(fixture.Services).ProcessAsync();

    private async Task<StatusRequestEntity?> StatusRequestAsync(string documentNumber)
    {
        using var scope = fixture.Services.CreateScope();
        // SingleOrDefault returns null when no status request was created for the document.
        return (await scope.ServiceProvider.GetRequiredService<IUnitOfWork>().StatusRequestRepository
            .GetEntitiesAsync(predicate: r => r.ExternalId == documentNumber, asNoTracking: true)).SingleOrDefault();
    }

    private async Task<string> DeliverAsync(RalmebexMessageType type, string hash, object pack)
    {
        // The GUID is used both as the envelope's ExternalId and as the inner DocumentNumber,
        // which all later lookups use.
        var documentNumber = Guid.NewGuid().ToString();
        using var scope = fixture.Services.CreateScope();
        await Service(scope).SendMessage(new Envelope
        {
            ExternalId = documentNumber,
            Content = ByteString.CopyFrom(new RalmebexExchangeMessage
            {
                DocumentNumber = documentNumber, MessageType = type, UserHash = hash, MessageContent = pack.ToBlob()
            }.ToBlob())
        }, new TestCallContext());
        return documentNumber;
    }

    private async Task<CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities.RequestMessageEntity> ProcessAsync(
        string documentNumber)
    {
        // After one import pass, the stored message is loaded with its Response navigation, so
        // callers can tell whether an answer has arrived.
        await ActivatorUtilities.CreateInstance<MessageImportService>(fixture.Services).ProcessAsync();
        using var scope = fixture.Services.CreateScope();
        return (await scope.ServiceProvider.GetRequiredService<IUnitOfWork>().RequestMessageRepository.GetEntityAsync(
            m => m.DocumentNumber == documentNumber, ["Response"]))!;
    }

    private async Task<(RalmebexMessageType Type, string? ApiId)[]> StatusRequestsAsync()
    {
        using var scope = fixture.Services.CreateScope();
        // Projects every status request to its message type and ApiId, for the membership checks
        // above.
        return (await scope.ServiceProvider.GetRequiredService<IUnitOfWork>().StatusRequestRepository
            .GetEntitiesAsync(mapper: r => new ValueTuple<RalmebexMessageType, string?>(r.MessageType, r.ApiId))).ToArray();
    }

    private async Task SetRefreshTokenAsync(int userId, string refreshToken)
    {
        using var scope = fixture.Services.CreateScope();
        // The user is loaded through this unit of work, so setting RefreshToken is persisted by
        // the SaveAsync below.
        var unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();
        (await unitOfWork.UserRepository.GetEntityAsync(u => u.Id == userId))!.RefreshToken = refreshToken;
        await unitOfWork.SaveAsync();
    }

    /// <summary>
    /// The gRPC service is created from the given scope's provider, so it uses that scope's
    /// services.
    /// </summary>
    private static AdapterMessageGrpcService Service(IServiceScope scope) =>
        ActivatorUtilities.CreateInstance<AdapterMessageGrpcService>(scope.ServiceProvider);
}
