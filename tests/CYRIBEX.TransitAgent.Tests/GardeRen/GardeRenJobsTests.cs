/*
 * Each test stores a document through the fixture, then runs one pass of a hosted service by hand:
 * MessageImportService dispatches waiting documents, and StatusRequestService asks the bank for
 * statuses. Results are checked on the stored message, on its response and on the documents the
 * bank kept. The fixture is shared by every test here, so counts are compared against a value
 * taken before the action, and document ids are made unique with GUIDs. Requests from the
 * gateway's side go through the fixture's RequestAsync, and replies are decoded as CommonStatus.
 */
using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Adapter.Services.Configuration;
using CYRIBEX.TransitAgent.Common.Contracts.Adapter;
using CYRIBEX.TransitAgent.Common.Enums;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Gateway.Services.Grpc.Message;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Grpc;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http.Client;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message.Status;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message.Strategies.Documents;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Adapter;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Adapter.Requests;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Common;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.JSON;
using CYRIBEX.TransitAgent.Tests.Adapter;
using CYRIBEX.TransitAgent.Tests.Mapping;
using GardeRenBank;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CYRIBEX.TransitAgent.Tests.GardeRen;

/// <summary>
/// The adapter's jobs as the program runs them: the dispatcher sends each delivered document through its import
/// strategy to the bank stand-in, the poller asks for statuses, the gateway's requests reach their strategies.
/// </summary>
public class GardeRenJobsTests : IClassFixture<GardeRenFixture>
{
    /// <summary>
    /// The fixture is shared by every test in this class, so bank documents, organisations and
    /// messages from earlier tests are still present.
    /// </summary>
    private readonly GardeRenFixture _f;

    public GardeRenJobsTests(GardeRenFixture fixture) => _f = fixture;

    /// <summary>
    /// Takes the hosted MessageImportService from the root provider and runs a single pass; Single
    /// fails unless it is registered exactly once.
    /// </summary>
    private Task DispatchAsync() => _f.Services.GetServices<IHostedService>().OfType<MessageImportService>().Single().ProcessAsync();

    /// <summary>
    /// The same lookup for StatusRequestService, running one status polling pass.
    /// </summary>
    private Task PollAsync() => _f.Services.GetServices<IHostedService>().OfType<StatusRequestService>().Single().ProcessAsync();

    public static IEnumerable<object[]> Documents()
    {
        // type, content, signed, status left by the strategy, kind kept by the bank
        yield return new object[] { BrasaTroMessageType.OutgoingBankLetterRequest, new { subject = "Letter", text = "Text" }, true, MessageStatus.AttemptsCompleted, DocumentKind.Letter };
        yield return new object[] { BrasaTroMessageType.PaymentImportStrategy, new { amount = 10.5, purpose = "Payment" }, false, MessageStatus.WaitingConfirmation, DocumentKind.Payment };
        yield return new object[] { BrasaTroMessageType.PayrollImportStrategy, new { companyAccountNumber = "40702810000000000001", payments = new object[0] }, false, MessageStatus.WaitingConfirmation, DocumentKind.Payroll };
        yield return new object[] { BrasaTroMessageType.BrasaTro_RstsPaymentRequest, new { document = new { id = Guid.NewGuid().ToString() } }, true, MessageStatus.D6, DocumentKind.Rsts };
        yield return new object[] { BrasaTroMessageType.BrasaTro_SpdRequest, new { documentId = Guid.NewGuid().ToString(), documents = new[] { new { rowNumber = 1 } } }, true, MessageStatus.D6, DocumentKind.Spd };
        yield return new object[] { BrasaTroMessageType.BrasaTro_SpdCorrectionRequest, new { documentId = Guid.NewGuid().ToString() }, true, MessageStatus.D6, DocumentKind.SpdCorrection };
        yield return new object[] { BrasaTroMessageType.BrasaTro_SvoRequest, new { document = new { id = Guid.NewGuid().ToString() } }, true, MessageStatus.D6, DocumentKind.Svo };
    }

    [Theory]
    [MemberData(nameof(Documents))]
    public async Task Document_IsSentToTheBankAndItsAnswerKept(BrasaTroMessageType type, object content, bool signed,
        MessageStatus expected, DocumentKind kind)
    {
        // The count is taken first because earlier tests may already have left documents of the
        // same kind at the bank.
        var kept = _f.Bank.Documents.Count(d => d.Kind == kind);
        var id = await _f.ReceiveAsync(type, content, signed);
        await DispatchAsync();

        var message = await _f.MessageAsync(id);
        Assert.Equal(expected, message.Status);
        Assert.NotNull(message.Response);
        Assert.Equal(kept + 1, _f.Bank.Documents.Count(d => d.Kind == kind));
        // Only these response types carry a CommonStatus; for any other type the test checks only
        // that a response exists.
        if (message.Response!.MessageType is BrasaTroMessageType.CommonStatus or BrasaTroMessageType.BrasaTro_SvoResponse
            or BrasaTroMessageType.BrasaTro_SpdResponse or BrasaTroMessageType.BrasaTro_SpdCorrectionResponse
            or BrasaTroMessageType.BrasaTro_RstsPaymentResponse)
        {
            var status = message.Response.Content.ToModel<CommonStatus>();
            Assert.Equal(type == BrasaTroMessageType.OutgoingBankLetterRequest ? BankStatus.Success : BankStatus.Sts105, status.BankStatus);
            Assert.False(string.IsNullOrEmpty(status.RecordId));
        }
    }

    [Theory]
    [InlineData(BrasaTroMessageType.OutgoingBankLetterRequest, BankStatus.Error, "Signed call requires")]
    [InlineData(BrasaTroMessageType.BrasaTro_SvoRequest, BankStatus.Sts104, "document.id is required")]
    [InlineData(BrasaTroMessageType.PayrollPaymentImportStrategy, BankStatus.PaymentCreationError, "not found")]
    [InlineData(BrasaTroMessageType.PaymentRegistryImportStrategy, BankStatus.PaymentCreationError, "Signed call requires")]
    public async Task RejectedDocument_ComesBackWithTheBanksText(BrasaTroMessageType type, BankStatus bankStatus, string text)
    {
        // Every case receives the same unsigned content. It lacks document.id for the SVO request,
        // and its registry id matches nothing for the payroll payment.
        var id = await _f.ReceiveAsync(type, new { paymentRegistryId = "no-such-registry" });
        await DispatchAsync();

        var message = await _f.MessageAsync(id);
        // Every rejection ends with AttemptsCompleted, and the bank's own text is kept in the
        // status Message.
        Assert.Equal(MessageStatus.AttemptsCompleted, message.Status);
        var status = message.Response!.Content.ToModel<CommonStatus>();
        Assert.Equal(bankStatus, status.BankStatus);
        Assert.Contains(text, status.Message);
    }

    [Fact]
    public async Task PayrollPayment_AfterItsPayroll_IsAccepted()
    {
        // The payroll is received first, and its correlationId is passed to the payment as
        // paymentRegistryId. After one dispatch pass the payment ends WaitingConfirmation instead
        // of the not-found rejection above.
        var correlationId = Guid.NewGuid().ToString();
        await _f.ReceiveAsync(BrasaTroMessageType.PayrollImportStrategy, new { correlationId, companyAccountNumber = "40702810000000000001" });
        var id = await _f.ReceiveAsync(BrasaTroMessageType.PayrollPaymentImportStrategy, new { id = "p1", paymentRegistryId = correlationId });
        await DispatchAsync();

        Assert.Equal(MessageStatus.WaitingConfirmation, (await _f.MessageAsync(id)).Status);
    }

    [Fact]
    public async Task PaymentRegistry_WhenTheBankIsBusy_WaitsAndIsSentAgainLater()
    {
        // Two signed registries go through one pass. The first is sent and awaits confirmation,
        // while the second stays WaitingSend, and it is still WaitingSend after a further pass.
        var first = await _f.ReceiveAsync(BrasaTroMessageType.PaymentRegistryImportStrategy, new { payments = new[] { "a" } }, true);
        var second = await _f.ReceiveAsync(BrasaTroMessageType.PaymentRegistryImportStrategy, new { payments = new[] { "b" } }, true);
        await DispatchAsync();

        Assert.Equal(MessageStatus.WaitingConfirmation, (await _f.MessageAsync(first)).Status);
        Assert.Equal(MessageStatus.WaitingSend, (await _f.MessageAsync(second)).Status);
        await DispatchAsync();
        Assert.Equal(MessageStatus.WaitingSend, (await _f.MessageAsync(second)).Status);
    }

    [Fact]
    public async Task PaymentRegistry_ThatCannotReachTheBank_EndsItsAttempts()
    {
        using var scope = _f.Services.CreateScope();
        var unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();
        // Every service comes from the scope except the ApiClient, which goes through NoBank, so
        // each bank call fails to connect. The message is never stored; the strategy returns its
        // status and sets Response on the entity.
        var strategy = ActivatorUtilities.CreateInstance<PaymentRegistryImportStrategy>(scope.ServiceProvider, new ApiClient(new NoBank(unitOfWork)));
        var message = new RequestMessageEntity
        {
            DocumentNumber = "registry-1", MessageType = BrasaTroMessageType.PaymentRegistryImportStrategy, Content = new { payments = new[] { "c" } }.ToBlob()
        };

        var userId = (await unitOfWork.UserRepository.GetUserIdAsync(_f.UserHash))!.Value;

        // A connection failure ends the attempts at once, with PaymentCreationError as the bank
        // status.
        Assert.Equal(MessageStatus.AttemptsCompleted, await strategy.ExecuteAsync(message, userId));
        Assert.Equal(BankStatus.PaymentCreationError, message.Response!.Content.ToModel<CommonStatus>().BankStatus);
    }

    /// <summary>The bank's address with nothing listening on it.</summary>
    private sealed class NoBank(IUnitOfWork unitOfWork) : CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http.Client.IHttpClientFactory
    {
        /// <summary>
        /// Port 1 on loopback; credId and secured are ignored, so every organisation gets the same
        /// unreachable client.
        /// </summary>
        public IHttpClient Create(long credId, bool secured = false) => new BaseHttpClient(unitOfWork, new HttpClient(), "http://127.0.0.1:1");
    }

    [Fact]
    public async Task SpdStatus_IsPolledUntilTheBankDecides()
    {
        // The first poll leaves the correction at D6; only the second poll returns the bank's
        // REJECTED, which moves the message to Failed.
        var id = await _f.ReceiveAsync(BrasaTroMessageType.BrasaTro_SpdCorrectionRequest, new { documentId = Guid.NewGuid().ToString() }, true);
        await DispatchAsync();
        await PollAsync();
        Assert.Equal(MessageStatus.D6, (await _f.MessageAsync(id)).Status);
        await PollAsync();

        var message = await _f.MessageAsync(id);
        Assert.Equal(MessageStatus.Failed, message.Status);
        Assert.Equal(BankStatus.REJECTED, message.Response!.Content.ToModel<CommonStatus>().BankStatus);
    }

    [Fact]
    public async Task SpdStatus_ChangedAfterItWasHandedBack_IsHandedBackUnderAnExternalIdOfItsOwn()
    {
        var id = await _f.ReceiveAsync(BrasaTroMessageType.BrasaTro_SpdRequest, new { documentId = Guid.NewGuid().ToString(), documents = new[] { new { rowNumber = 1 } } }, true);
        // One gateway poll: the replies of this document handed back, then the given external ids confirmed.
        async Task<(string, BankStatus)[]> GatewayPollAsync(params string[] confirmed)
        {
            using var scope = _f.Services.CreateScope();
            // The gateway service is built directly over the scope's UnitOfWork. Replies are
            // filtered to external ids prefixed by this message's id, and each is decoded from the
            // envelope bytes into a BrasaTroExchangeMessage and then into a CommonStatus.
            var service = new AdapterMessageGrpcService(scope.ServiceProvider.GetRequiredService<UnitOfWork>(), new ConfigurationServiceBase(5, "ГардеРен", "GardeRen"));
            var replies = (await service.GetMessages(new ResponsesRequest(), new TestCallContext())).Envelopes
                .Where(e => e.ExternalId.StartsWith($"{id}-"))
                .Select(e => (e.ExternalId, e.Content.ToByteArray().ToModel<BrasaTroExchangeMessage>().MessageContent.ToModel<CommonStatus>().BankStatus)).ToArray();
            var confirmations = new RequestMessageConfirmations();
            confirmations.ExternalIds.Add(confirmed);
            await service.SendConfirmations(confirmations, new TestCallContext());
            return replies;
        }

        await DispatchAsync();
        // The first reply is numbered "-1" with Sts105; confirming it removes it from later polls.
        Assert.Equal(new[] { ($"{id}-1", BankStatus.Sts105) }, await GatewayPollAsync($"{id}-1"));
        // Two status passes bring the bank's ACCEPTED, which is kept as a new reply numbered "-2".
        await PollAsync();
        await PollAsync();
        // A confirmation of the earlier reply leaves the later status to be handed back.
        Assert.Equal(new[] { ($"{id}-2", BankStatus.ACCEPTED) }, await GatewayPollAsync($"{id}-1"));
        // Only confirming "-2" clears it, so the next poll with no confirmations returns nothing
        // for this document.
        Assert.Equal(new[] { ($"{id}-2", BankStatus.ACCEPTED) }, await GatewayPollAsync($"{id}-2"));
        Assert.Empty(await GatewayPollAsync());
    }

    [Fact]
    public async Task Certificate_ThatCannotBeRead_LeavesOtherOrganisationsSending()
    {
        // This organisation's certificate payload and password do not load. The payment, sent for
        // the fixture's user in the same pass, must still reach WaitingConfirmation.
        var clientId = "bad-" + Guid.NewGuid();
        await _f.RequestAsync(AdapterRequestType.OrganizationCredentialsCreateRequest, new OrganizationCredentialsUpsertRequestContent
        {
            Payload = JObject.FromObject(new { ClientId = clientId, Certificate = "bm90IGEgcGZ4", CertificatePassword = "wrong" })
        });
        try
        {
            var id = await _f.ReceiveAsync(BrasaTroMessageType.PaymentImportStrategy, new { amount = 1, purpose = "Payment" });
            await DispatchAsync();
            Assert.Equal(MessageStatus.WaitingConfirmation, (await _f.MessageAsync(id)).Status);
        }
        finally
        {
            // The bad organisation is deleted even if an assertion fails, so later tests in the
            // shared fixture do not meet it.
            await _f.RequestAsync(AdapterRequestType.OrganizationCredentialsDeleteRequest, new OrganizationCredentialsDeleteRequestContent { ClientId = clientId });
        }
    }

    [Theory]
    [InlineData(BrasaTroMessageType.BrasaTro_CurrencyContractAmendmentRequest, "amendment")]
    [InlineData(BrasaTroMessageType.BrasaTro_CurrencyContractCloseRequest, "deregistration")]
    [InlineData(BrasaTroMessageType.BrasaTro_SpdRequest, null)]
    public async Task StatusRequest_FromTheTerminal_AnswersWithTheBanksStatus(BrasaTroMessageType type, string? contract)
    {
        var apiId = Guid.NewGuid().ToString();
        using var http = new HttpClient();
        http.DefaultRequestHeaders.Authorization = new("Bearer", "bank-office");
        // The document is first registered at the bank over its plain port with the bank-office
        // bearer token. SPD uses the reference endpoint keyed by documentId, and currency
        // contracts use the contract endpoint keyed by openApiApplicationId; the same apiId then
        // goes into the status request.
        var posted = contract == null
            ? await http.PostAsync($"http://127.0.0.1:{_f.BankPlainPort}/api/v2/openapi/reference", new StringContent(new { documentId = apiId }.ToJsonString()))
            : await http.PostAsync($"http://127.0.0.1:{_f.BankPlainPort}/api/v1/currency/contracts/openapi/{contract}", new StringContent(new { openApiApplicationId = apiId }.ToJsonString()));
        posted.EnsureSuccessStatusCode();

        // ExternalId is "doc-" plus the first 8 characters of apiId; the bank side is matched by
        // ApiId.
        var request = new MessageStatusRequestContent { ExternalId = "doc-" + apiId[..8], Type = type, UserHash = _f.UserHash, ApiId = apiId };
        var reply = await _f.RequestAsync(AdapterRequestType.MessageStatus, request);

        // A found status comes back as a TransitMessage carrying a BrasaTroStatus whose bank
        // status is PROCESSING.
        Assert.Equal(AdapterRequestType.TransitMessage, reply.Type);
        var message = reply.Content.ToModel<BrasaTroExchangeMessage>();
        Assert.Equal(BrasaTroMessageType.BrasaTroStatus, message.MessageType);
        Assert.Equal(BankStatus.PROCESSING, message.MessageContent.ToModel<CommonStatus>().BankStatus);
    }

    [Theory]
    [InlineData("unknown-user", "Не найден пользователь")]
    [InlineData(null, "not found")]
    public async Task StatusRequest_ForAnUnknownUserOrDocument_AnswersWithAnError(string? userHash, string error)
    {
        // A null userHash means the fixture's real user, so the error comes from the unknown
        // document; "unknown-user" fails earlier, at the user lookup.
        var request = new MessageStatusRequestContent
        {
            ExternalId = "no-such-document", Type = BrasaTroMessageType.BrasaTro_SpdRequest, UserHash = userHash ?? _f.UserHash
        };
        var reply = await _f.RequestAsync(AdapterRequestType.MessageStatus, request);

        Assert.Equal(AdapterRequestType.MessageStatusError, reply.Type);
        Assert.Contains(error, reply.Content.ToModel<RequestErrorContent>().Error);
    }

    [Fact]
    public async Task StatusRequestPeriods_AreKeptAndReadBack()
    {
        // The value written equals the fixture's STATUS_REQUEST_PERIODS, so the shared
        // configuration is the same after the test.
        await _f.RequestAsync(AdapterRequestType.StatusRequestPeriodsUpdateRequest, new StatusRequestPeriodsUpdateRequestContent { PeriodsJson = "[0]" });
        // The get request has no fields, so an empty object is serialized as its content.
        var reply = await _f.RequestAsync(AdapterRequestType.StatusRequestPeriodsGetRequest, new object());

        Assert.Equal("[0]", reply.Content.ToModel<StatusRequestPeriodsResponseContent>().PeriodsJson);
    }
}

[Collection("LocalTimeZone")] // sets the process time zone
public class UtcDateConverterTests
{
    [Fact]
    public void UtcDateConverters_WriteALocalTimeInUtc() => LocalTimeZoneCollection.InZone("Asia/Yekaterinburg", () =>
    {
        var local = new DateTime(2024, 9, 6, 15, 20, 12, DateTimeKind.Local);

        Assert.Equal("\"2024-09-06T10:20:12Z\"", JsonConvert.SerializeObject(local, new DateTimeConverterUTCConverter()));
        Assert.Equal("\"2024-09-06T10:20:12.0000000Z\"",
            JsonConvert.SerializeObject(local, new Integration.IxraRix.Model.JSON.DateTimeConverterUTCConverter()));
    });
}
