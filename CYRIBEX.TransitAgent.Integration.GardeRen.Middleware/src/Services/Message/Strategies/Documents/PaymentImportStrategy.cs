/*
 * Posts a payment document to the payments endpoint with the user's access token and credentials
 * id, then records the outcome on the request's Response under the Payment message type. Errors
 * from the transport or from the server become a CommonStatus with PaymentCreationError, and the
 * attempts end. On success, status requests are created through IStatusService, the raw response
 * body is stored as the Response content, and the method returns WaitingConfirmation, so the final
 * outcome is left to those later status checks. No sign fields are passed, unlike the registry and
 * bank letter strategies.
 */
using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Consts;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http.Exceptions;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Status;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Common;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;
using Serilog;
using System.Text;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message.Strategies.Documents;

/// <summary>
/// Payment import strategy.
/// </summary>
public class PaymentImportStrategy : IMessageImportStrategy
{
    #region ' Fields '
    private readonly IApiClient _client;
    private readonly IStatusService _statusService;
    private readonly IUnitOfWork _unitOfWork;
    #endregion

    #region ' Properties '
    /// <summary>
    /// Static, so the endpoint can be read without an instance of the strategy.
    /// </summary>
    public static string Endpoint => EndPoints.PAYMENTS;
    public BrasaTroMessageType MessageType => BrasaTroMessageType.PaymentImportStrategy;
    private readonly ILogger _log = Log.ForContext<PayrollImportStrategy>();
    #endregion

    /// <summary>
    /// Constructor. Creates a new instance of a payment import strategy.
    /// </summary>
    /// <param name="client">HTTP-client.</param>
    /// <exception cref="ArgumentNullException"></exception>
    public PaymentImportStrategy(IStatusService statusService, IApiClient client, IUnitOfWork unitOfWork)
    {
        _statusService = statusService ?? throw new ArgumentNullException(nameof(statusService));
        _client = client ?? throw new ArgumentNullException(nameof(client));
        _unitOfWork = unitOfWork ?? throw new ArgumentNullException(nameof(unitOfWork));
    }

    /// <inheritdoc />
    public async Task<MessageStatus> ExecuteAsync(RequestMessageEntity requestMessage,
        int userId, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(requestMessage, nameof(requestMessage));

        // The user is loaded before the try, so a lookup failure is not turned into an error
        // status and propagates to the caller.
        var user = await _unitOfWork.UserRepository.GetEntityAsync(_ => _.Id == userId,
            cancellationToken: cancellationToken);

        byte[] response;

        try
        {
            response = await _client.SecuredPostWithAccessTokenAsync(
                Endpoint,
                requestMessage.Content,
                user.AccessToken,
                user.OrganizationCredentialsId,
                requestMessage,
                cancellationToken: cancellationToken);
        }
        catch (HttpRequestException hre)
        {
            // The status blob is stored under the same Payment type used on success, so the type
            // alone does not tell success and failure apart; the BankStatus inside the blob does.
            var newStatus = new CommonStatus
            {
                ParentDocumentNumber = requestMessage.DocumentNumber,
                BankStatus = BankStatus.PaymentCreationError,
                Message = hre.Message,
                CreateDateTime = DateTime.Now
            };

            requestMessage.Response = new ResponseMessageEntity
            {
                MessageType = BrasaTroMessageType.Payment,
                Content = newStatus.ToBlob()
            };

            Serilog.Log.Information(hre, "HTTP request for document #{DocumentNumber} exception. {message}", requestMessage.DocumentNumber,
                hre.Message);

            return MessageStatus.AttemptsCompleted;
        }
        catch (HttpResponseException e)
        {
            // The server's error body is decoded as UTF-8 and becomes the status message, so
            // whatever the bank returned is preserved for the reader of Response.
            response = await e.HttpContent.ReadAsByteArrayAsync(cancellationToken);

            var newStatus = new CommonStatus
            {
                ParentDocumentNumber = requestMessage.DocumentNumber,
                Message = Encoding.UTF8.GetString(response),
                BankStatus = BankStatus.PaymentCreationError,
                CreateDateTime = DateTime.Now
            };

            requestMessage.Response = new ResponseMessageEntity
            {
                MessageType = BrasaTroMessageType.Payment,
                Content = newStatus.ToBlob()
            };

            _log.Information(e, "HTTP request for document #{DocumentNumber} returned {Status} status", requestMessage.DocumentNumber,
                e.HttpStatusCode);
            
            return MessageStatus.AttemptsCompleted;
        }

        // Status requests are created before Response is set, so if this call throws, the request
        // keeps no Response and the exception propagates.
        await _statusService.CreateStatusRequestAsync(userId, requestMessage,
            cancellationToken: cancellationToken);

        _log.Information("Status requests will be created for document: {DocumentNumber}, user id #{Id}",
            requestMessage.DocumentNumber, user.OrganizationCredentialsId);

        // On success the bank's response bytes are stored unchanged rather than wrapped in a
        // CommonStatus, unlike the bank letter strategy.
        requestMessage.Response = new ResponseMessageEntity
        {
            MessageType = BrasaTroMessageType.Payment,
            Content = response
        };

        // WaitingConfirmation rather than AttemptsCompleted marks that the outcome is still
        // pending the status requests created above.
        return MessageStatus.WaitingConfirmation;
    }
}
