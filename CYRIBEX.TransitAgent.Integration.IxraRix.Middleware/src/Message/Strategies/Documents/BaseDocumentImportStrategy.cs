/*
 * Provides the shared sending flow for document strategies; subclasses supply only the endpoint
 * and the message type they handle. ExecuteAsync posts the request content with the user's access
 * token. The UTF-8 response body is treated as the API id: it is passed to the status service with
 * Received status and echoed back in an ApiIdResponse attached to the request with Sent status. On
 * an HTTP error response, the request instead gets a rejected CommonStatus, flagged when the
 * failure was a RefreshTokenException, and the method returns CreatedError. On success it returns
 * OnFrameStation.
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

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Message.Strategies.Documents;

public abstract class BaseDocumentImportStrategy : IMessageImportStrategy
{
    private readonly IApiClient _client;

    private readonly IStatusService _statusService;

    /// <summary>
    /// The log context is the base type, so entries from every subclass carry the same source name.
    /// </summary>
    private readonly ILogger _log = Log.ForContext<BaseDocumentImportStrategy>();

    /// <summary>
    /// Получение конечного URL
    /// </summary>
    public abstract string Endpoint { get; }

    /// <summary>
    /// This value also decides the response message type set in ExecuteAsync, so a subclass's
    /// choice affects what is sent back, not only which messages it handles.
    /// </summary>
    public abstract RalmebexMessageType MessageType { get; }

    protected BaseDocumentImportStrategy(IApiClient client, IStatusService statusService)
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

        // Assigned in both branches: by the post on success, and by the error body in the catch,
        // which then returns.
        byte[] response;

        try
        {
            response = await _client.PostWithAccessTokenAsync(
                Endpoint,
                requestMessage.Content,
                userId,
                requestMessage,
                cancellationToken: cancellationToken);

        }
        catch (HttpResponseException e)
        {
            response = await e.HttpContent.ReadAsByteArrayAsync(cancellationToken);

            var statusResponse = new CommonStatus
            {
                ParentDocumentNumber = requestMessage.DocumentNumber,
                Message = Encoding.UTF8.GetString(response),
                BankStatus = BankStatus.Rejected,
                CreateDateTime = DateTime.Now,
                IsUnauthorizedError = e is RefreshTokenException
            };

            requestMessage.Response = new ResponseMessageEntity
            {
                MessageType = RalmebexMessageType.RejectedDocumentSendingResult,
                Content = statusResponse.ToBlob()
            };

            _log.Information(e,
                "HTTP request for document #{DocumentNumber} returned {Status} status",
                requestMessage.DocumentNumber,
                e.HttpStatusCode);

            return MessageStatus.CreatedError;
        }

        // The whole response body is taken as the API id; an empty body gives an empty id, which
        // is still passed on.
        var apiId = Encoding.UTF8.GetString(response);

        // The status request is created before Response is set, so if this call throws, the
        // request is left without a response.
        await _statusService.CreateStatusRequestAsync(
            userId,
            apiId,
            requestMessage,
            BankStatus.Received,
            cancellationToken
        );

        _log.Information(
            "Status requests will be created for document: {DocumentNumber}, user id #{Id}",
            requestMessage.DocumentNumber,
            userId);

        // Any message type other than ExportDocumentRequest gets a contract response.
        requestMessage.Response = new ResponseMessageEntity
        {
            MessageType = MessageType == RalmebexMessageType.ExportDocumentRequest
                ? RalmebexMessageType.ExportDocumentResponse
                : RalmebexMessageType.ExportContractResponse,
            Content = new ApiIdResponse
            {
                ParentDocumentNumber = requestMessage.DocumentNumber,
                Message = Encoding.UTF8.GetString(response),
                BankStatus = BankStatus.Sent,
                CreateDateTime = DateTime.Now,
                ApiId = apiId
            }.ToBlob()
        };

        // At this point Response holds an ApiIdResponse whose Message and ApiId both carry the
        // same decoded body.
        return MessageStatus.OnFrameStation;
    }
}
