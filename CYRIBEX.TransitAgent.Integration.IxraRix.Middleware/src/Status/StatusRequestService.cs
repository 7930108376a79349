/*
 * Drives polling for status requests that are due. ProcessAsync takes a snapshot of due ids,
 * earliest due time first, and RequestAsync handles each in its own scope with its own save. A
 * request asks the bank's status endpoint on its route and hands a reply to its message through
 * HandBack when the route and the bank status call for one. It then reschedules itself through
 * NextRequestDateTime, which becomes null once the stored status is final and so drops the request
 * from the query. A message whose reply the gateway has not collected yet makes its request wait,
 * untouched.
 */
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Adapter.Extensions;
using CYRIBEX.TransitAgent.Adapter.Services;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Models;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Message;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Message.Helpers;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Serilog;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Status;

/// <summary>
/// Asks the bank for the status of each due status request (GET …/{ApiId}/status) until it is final. The n-th repeat
/// waits the n-th of STATUS_REQUEST_PERIODS (a JSON array of seconds; the last one repeats). A changed status of a
/// document pack goes back to the terminal; a statement, letters-from-bank or requisites request brings back the bank's
/// result (GET …/{ApiId}) once processed, or its rejected status with the bank's comment. While the gateway has not
/// collected the request's previous reply, the request waits for the next pass.
/// </summary>
public class StatusRequestService : PeriodicServiceBase
{
    public static readonly TimeSpan Period = TimeSpan.FromSeconds(2);

    /// <summary>
    /// The bank's route of each message type, and the type of the reply that carries its status or result.
    /// </summary>
    private static readonly Dictionary<RalmebexMessageType, (string Path, RalmebexMessageType Reply)> Routes = new()
    {
        [RalmebexMessageType.PI001] = ("open-api/v1/payments/ruble/pack", RalmebexMessageType.StatusResponse),
        [RalmebexMessageType.PI015] = ("open-api/v1/payments/ruble/revocation/pack", RalmebexMessageType.StatusResponse),
        [RalmebexMessageType.BE031] = ("open-api/v1/letters/pack", RalmebexMessageType.LetterStatusResponse),
        [RalmebexMessageType.ExportStatementRequest] = ("open-api/v1/statements", RalmebexMessageType.StatementResponse),
        [RalmebexMessageType.ExportLetterRequest] = ("open-api/v1/letters/pack/from-bank", RalmebexMessageType.FromBankLetterResponse),
        [RalmebexMessageType.AccountInfosRequest] = ("open-api/v1/accounts/requisites/pack/from-bank", RalmebexMessageType.AccountInfosResponse)
    };

    private readonly IServiceScopeFactory _scopeFactory;
    /// <summary>
    /// Source of the wait between repeats, chosen by the request's Count.
    /// </summary>
    private readonly IConfigBase _config;
    private readonly ILogger _log = Log.ForContext<StatusRequestService>();

    public StatusRequestService(IServiceScopeFactory scopeFactory, IConfigBase config)
        : base(Period, "Status requests")
    {
        _scopeFactory = scopeFactory ?? throw new ArgumentNullException(nameof(scopeFactory));
        _config = config ?? throw new ArgumentNullException(nameof(config));
    }

    public override async Task ProcessAsync(CancellationToken cancellationToken = default)
    {
        long[] ids;
        using (var scope = _scopeFactory.CreateScope())
        {
            var now = DateTime.Now;
            ids = (await scope.ServiceProvider.GetRequiredService<IUnitOfWork>().StatusRequestRepository.GetEntitiesAsync(
                mapper: s => s.Id,
                predicate: s => s.NextRequestDateTime != null && s.NextRequestDateTime <= now,
                orderBy: q => q.OrderBy(s => s.NextRequestDateTime),
                cancellationToken: cancellationToken)).ToArray();
        }

        foreach (var id in ids)
        {
            using var scope = _scopeFactory.CreateScope();
            await RequestAsync(scope.ServiceProvider, id, cancellationToken);
        }
    }

    private async Task RequestAsync(IServiceProvider services, long id, CancellationToken cancellationToken)
    {
        var unitOfWork = services.GetRequiredService<IUnitOfWork>();
        var client = services.GetRequiredService<IApiClient>();
        var statusRequest = (await unitOfWork.StatusRequestRepository.GetEntityAsync(s => s.Id == id,
            cancellationToken: cancellationToken))!;
        var message = (await unitOfWork.RequestMessageRepository.GetEntityAsync(m => m.Id == statusRequest.RequestMessageId,
            new[] { nameof(RequestMessageEntity.Response), nameof(RequestMessageEntity.StatusHistory) }, cancellationToken))!;
        // Nothing changes and nothing is saved, so the request stays due and is tried again on the
        // next pass, two seconds later.
        if (message.Status is MessageStatus.ReadyToSendFromAdapter or MessageStatus.SendToTerminal)
            return;

        // The message type must be a key of Routes. The reply type chosen here decides which
        // branch below runs.
        var (path, replyType) = Routes[statusRequest.MessageType];
        // Counted before the call, so a failed attempt still moves on to the next period. Example:
        // after the first pass Count is 1, and the wait comes from StatusRequestPeriod(1).
        statusRequest.Count++;
        try
        {
            var status = (await client.GetWithAccessTokenAsync($"{path}/{statusRequest.ApiId}/status", statusRequest.UserId,
                message, cancellationToken)).ToModel<StatusResponse>().Status;
            // Document packs reply on every change of bank status, final or not; an unchanged
            // status is polled again without a reply.
            if (replyType is RalmebexMessageType.StatusResponse or RalmebexMessageType.LetterStatusResponse)
            {
                if (status.Id != statusRequest.Status)
                {
                    var reply = MessageStatusHelper.CreateStatusResponse(message.DocumentNumber!, status.Id, status.Comment!);
                    // The helper's reply takes the route's reply type, so letter packs answer with
                    // LetterStatusResponse.
                    reply.MessageType = replyType;
                    HandBack(message, reply, status);
                }
            }
            else if (status.Id == BankStatus.Processed)
            {
                // Statements, bank letters and requisites wait for Processed. A second GET without
                // /status then fetches the result, and its raw content becomes the reply.
                HandBack(message, new ResponseMessageEntity
                {
                    MessageType = replyType,
                    Content = await client.GetWithAccessTokenAsync($"{path}/{statusRequest.ApiId}", statusRequest.UserId,
                        message, cancellationToken)
                }, status);
            }
            else if (status.Id.IsFinalStatus())
            {
                // Any other final status sends a rejection with the bank's comment; non-final
                // statuses send nothing and only reschedule.
                HandBack(message, MessageStatusHelper.CreateStatusResponse(message.DocumentNumber!, BankStatus.Rejected,
                    status.Comment!), status);
            }

            // Stored only after a successful call, so a failure keeps the previous status and the
            // next pass compares against it.
            statusRequest.Status = status.Id;
        }
        catch (Exception e) when (!cancellationToken.IsCancellationRequested)
        {
            // Cancellation is not caught, so on shutdown nothing of this attempt is saved, not
            // even the raised Count.
            _log.Warning(e, "Status request #{Count} for document #{ExternalId} failed: {Message}",
                statusRequest.Count, statusRequest.ExternalId, e.Message);
        }

        // Example: a final stored status gives null, and the query never selects the request
        // again; otherwise the next time is now plus the period for the current Count.
        statusRequest.NextRequestDateTime =
            statusRequest.Status.IsFinalStatus() ? null : DateTime.Now + _config.StatusRequestPeriod(statusRequest.Count);
        _log.Information("Status of document #{ExternalId}: {Status}, request #{Count}, next {Next}",
            statusRequest.ExternalId, statusRequest.Status, statusRequest.Count, statusRequest.NextRequestDateTime);
        // Saved with CancellationToken.None, so a completed exchange with the bank is not lost on
        // shutdown.
        await unitOfWork.SaveAsync(CancellationToken.None);
    }

    /// <summary>
    /// Leaves the reply for the gateway to collect; a final status also ends the request message.
    /// </summary>
    private static void HandBack(RequestMessageEntity message, ResponseMessageEntity reply, StatusObject status)
    {
        message.Response = reply;
        // A final status first adds Success or Failed, then ReadyToSendFromAdapter, so the history
        // gets both entries. Example: Processed gives Success; Rejected gives Failed with the
        // bank's comment.
        if (status.Id.IsFinalStatus())
            MessageImportService.AddStatus(message, status.Id == BankStatus.Processed ? MessageStatus.Success : MessageStatus.Failed,
                status.Comment);
        // Always added last; this is what makes RequestAsync hold the request until the gateway
        // collects this reply.
        MessageImportService.AddStatus(message, MessageStatus.ReadyToSendFromAdapter, null);
    }
}
