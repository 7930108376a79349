/*
 * Sends a from-bank letter request to the bank API and records the outcome on the request entity.
 * ExecuteAsync posts the request content to a fixed letters-pack endpoint with the user's access
 * token. On success, the UTF-8 decoded response body goes to the status service with Received
 * status, and the result is OnFrameStation. On an HTTP error response, the entity instead gets a
 * rejected CommonStatus built from the error body, and the method returns FinishedWithError.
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
using System.Text;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Message.Strategies;

public class FromBankLetterRequestImportStrategy : IMessageImportStrategy
{
    private readonly IApiClient _client;

    private readonly IStatusService _statusService;

    private static readonly ILogger _log = Log.ForContext<FromBankLetterRequestImportStrategy>();

    public RalmebexMessageType MessageType => RalmebexMessageType.ExportLetterRequest;

    public FromBankLetterRequestImportStrategy(IApiClient client, IStatusService statusService)
    {
        _client = client ?? throw new ArgumentNullException(nameof(client));
        _statusService = statusService;
    }

    public async Task<MessageStatus> ExecuteAsync(
        RequestMessageEntity requestMessage,
        int userId,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(requestMessage);
        // Starts empty so the variable is definitely assigned after the try block.
        var response = Array.Empty<byte>();

        try
        {
            // Only HttpResponseException is handled below; other failures from the post reach the
            // caller with Response left unset.
            response = await _client.PostWithAccessTokenAsync(
                endpoint: "open-api/v1/letters/pack/from-bank",
                content: requestMessage.Content,
                userId: userId,
                requestMessage,
                cancellationToken: cancellationToken);
        }
        catch (HttpResponseException e)
        {
            // The server's error body, decoded as UTF-8, becomes the rejection message.
            var bytes = await e.HttpContent.ReadAsByteArrayAsync(cancellationToken);

            var statusResponse = new CommonStatus
            {
                ParentDocumentNumber = requestMessage.DocumentNumber,
                Message = Encoding.UTF8.GetString(bytes),
                BankStatus = BankStatus.Rejected,
                CreateDateTime = DateTime.Now
            };

            // Replaces any Response already on the entity.
            requestMessage.Response = new ResponseMessageEntity
            {
                MessageType = RalmebexMessageType.RejectedDocumentSendingResult,
                Content = statusResponse.ToBlob()
            };

            _log.Information(e,
                "HTTP request for document #{DocumentNumber} returned {Status} status.",
                requestMessage.DocumentNumber,
                e.HttpStatusCode);

            // Unlike the document strategies, a rejected letter request ends as FinishedWithError
            // rather than CreatedError, and no status request is created.
            return MessageStatus.FinishedWithError;
        }

        // The decoded response body is passed even when it is empty.
        await _statusService.CreateStatusRequestAsync(
            userId,
            Encoding.UTF8.GetString(response),
            requestMessage,
            BankStatus.Received,
            cancellationToken);

        _log.Information(
            "Status requests will be created for document: {DocumentNumber}, user id #{Id}",
            requestMessage.DocumentNumber,
            userId);

        return MessageStatus.OnFrameStation;
    }
}
