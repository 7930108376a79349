/*
 * Sends an account-infos request to the bank API and records the outcome on the request entity.
 * ExecuteAsync posts the stored request content to a fixed requisites-pack endpoint using the
 * user's access token. On success, the UTF-8 decoded response body is passed to the status service
 * with Received status, and the message moves to OnFrameStation. On an HTTP error response,
 * SetRejectedStatusResponse attaches a rejected status built from the error body instead, no
 * status request is created, and the method returns FinishedWithError.
 */
using Serilog;
using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http.Exceptions;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Status;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Common;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums;
using System.Net;
using System.Text;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Message.Strategies;

public class AccountInfosImportStrategy : IMessageImportStrategy
{
    private readonly IApiClient _client;

    private readonly IStatusService _statusService;

    private static readonly ILogger _log = Log.ForContext<AccountInfosImportStrategy>();

    public RalmebexMessageType MessageType => RalmebexMessageType.AccountInfosRequest;

    public AccountInfosImportStrategy(IApiClient client, IStatusService statusService)
    {
        _client = client ?? throw new ArgumentNullException(nameof(client));
        _statusService = statusService ?? throw new ArgumentNullException(nameof(statusService));
    }

    public async Task<MessageStatus> ExecuteAsync(
        RequestMessageEntity requestMessage,
        int userId,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(requestMessage);

        // Starts empty so the variable is definitely assigned after the try block; the catch
        // always returns, so the code below only sees a posted result.
        var response = Array.Empty<byte>();

        try
        {
            response = await _client.PostWithAccessTokenAsync(
                "open-api/v1/accounts/requisites/pack/from-bank",
                requestMessage.Content,
                userId,
                requestMessage,
                cancellationToken: cancellationToken);
        }
        catch (HttpResponseException e)
        {
            // The error body becomes the rejection message; because the read takes the
            // cancellation token, a cancelled read throws instead of producing a rejected status.
            var errorResponse = await e.HttpContent.ReadAsByteArrayAsync(cancellationToken);

            SetRejectedStatusResponse(requestMessage, errorResponse);

            _log.Information(e,
                "HTTP request for document #{DocumentNumber} returned {Status} status.",
                requestMessage.DocumentNumber,
                e.HttpStatusCode);

            // Only HttpResponseException is handled here; any other exception from the post
            // reaches the caller with Response left unset.
            return MessageStatus.FinishedWithError;
        }

        await _statusService.CreateStatusRequestAsync(
            userId,
            Encoding.UTF8.GetString(response),
            requestMessage,
            BankStatus.Received,
            cancellationToken);

        _log.Information(
            "Status requests will be created for account infos request: {DocumentNumber}, user id #{Id}",
            requestMessage.DocumentNumber,
            userId);

        return MessageStatus.OnFrameStation;
    }
    /// <summary>
    /// Overwrites any Response already on the entity; the error body is decoded as UTF-8 text and
    /// stored as the status message.
    /// </summary>
    private static void SetRejectedStatusResponse(
        RequestMessageEntity requestMessage,
        byte[] errorResponse)
    {
        var commonStatus = new CommonStatus
        {
            ParentDocumentNumber = requestMessage.DocumentNumber,
            Message = Encoding.UTF8.GetString(errorResponse),
            BankStatus = BankStatus.Rejected,
            CreateDateTime = DateTime.Now
        };

        requestMessage.Response = new ResponseMessageEntity
        {
            MessageType = RalmebexMessageType.RejectedDocumentSendingResult,
            Content = commonStatus.ToBlob()
        };
    }
}
