/*
 * Posts a statement request to the bank API and records the outcome on the request entity.
 * ExecuteAsync sends the request content to a fixed statements endpoint with the user's access
 * token. Only a 404 response is handled: the request gets a rejected status from
 * MessageStatusHelper with a fixed account-not-found message, and the method returns CreatedError.
 * Any other HTTP error propagates to the caller. On success, the decoded body goes to the status
 * service with Received status, and the result is OnFrameStation.
 */
using Serilog;
using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http.Exceptions;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Message.Helpers;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Status;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums;
using System.Net;
using System.Text;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Message.Strategies;

public class StatementRequestImportStrategy : IMessageImportStrategy
{
    private readonly IApiClient _client;

    private readonly IStatusService _statusService;

    private readonly ILogger _log = Log.ForContext<StatementRequestImportStrategy>();

    public RalmebexMessageType MessageType => RalmebexMessageType.ExportStatementRequest;

    public StatementRequestImportStrategy(IApiClient client, IStatusService statusService)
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

        byte[] response;

        try
        {
            // Any HttpResponseException whose status is not NotFound is not caught, so it reaches
            // the caller with Response unset.
            response = await _client.PostWithAccessTokenAsync(
                endpoint: "open-api/v1/statements",
                content: requestMessage.Content,
                userId: userId,
                requestMessage,
                cancellationToken: cancellationToken);
        }
        catch (HttpResponseException e) when (e.HttpStatusCode == HttpStatusCode.NotFound)
        {
            // A fixed message is used instead of the server's error body, which is never read in
            // this case.
            requestMessage.Response = MessageStatusHelper.CreateStatusResponse(
                requestMessage.DocumentNumber,
                BankStatus.Rejected,
                "Не найден счёт пользователя"
            );

            // No status request is created for a missing account.
            return MessageStatus.CreatedError;
        }

        // The whole response body, decoded as UTF-8, is passed to the status service as-is.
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
