/*
 * Creates and submits a payroll through the create-and-submit endpoint using the user's access
 * token and credentials id, with no sign fields. Failures from the transport or from the server
 * become a PaymentCreationError CommonStatus on the request's Response and end the attempts. On
 * success it asks IStatusService to create status requests with BankStatus.ErrorPayroll200 as the
 * current bank status, stores the raw response body, and returns WaitingConfirmation. Every
 * Response written here, whether for success or for an error, uses the PayrollImportStrategy
 * message type.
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
/// Payroll import strategy.
/// </summary>
public class PayrollImportStrategy : IMessageImportStrategy
{
    #region ' Fields '
    private readonly IApiClient _client;
    private readonly IStatusService _statusService;
    private readonly IUnitOfWork _unitOfWork;
    #endregion

    #region ' Properties '
    /// <summary>
    /// An instance property here, unlike the static endpoints of the payment strategies, so it is
    /// read through the strategy object.
    /// </summary>
    public string Endpoint => EndPoints.CREATE_AND_SUBMIT_PAYROLL;
    public BrasaTroMessageType MessageType => BrasaTroMessageType.PayrollImportStrategy;
    private readonly ILogger _log = Log.ForContext<PayrollImportStrategy>();
    #endregion

    /// <summary>
    /// Constructor. Creates a new instance of a payroll create import strategy.
    /// </summary>
    /// <param name="client">HTTP-client.</param>
    /// <exception cref="ArgumentNullException"></exception>
    public PayrollImportStrategy(IStatusService statusService, IApiClient client, IUnitOfWork unitOfWork)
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

        // The user is loaded outside the try, so a lookup failure propagates rather than producing
        // an error status.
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
            // The transport exception message becomes the status text, since no response body
            // exists on this path.
            var newStatus = new CommonStatus
            {
                ParentDocumentNumber = requestMessage.DocumentNumber,
                BankStatus = BankStatus.PaymentCreationError,
                Message = hre.Message,
                CreateDateTime = DateTime.Now
            };

            // Errors are stored under the same message type as a successful response; the
            // BankStatus inside the blob marks the failure.
            requestMessage.Response = new ResponseMessageEntity
            {
                MessageType = BrasaTroMessageType.PayrollImportStrategy,
                Content = newStatus.ToBlob()
            };

            Serilog.Log.Information(hre, "HTTP request for document #{DocumentNumber} exception. {message}", requestMessage.DocumentNumber,
                hre.Message);
            return MessageStatus.AttemptsCompleted;
        }
        catch (HttpResponseException e)
        {
            // The error body is decoded as UTF-8 so the bank's own error text becomes the status
            // message.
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
                MessageType = BrasaTroMessageType.PayrollImportStrategy,
                Content = newStatus.ToBlob()
            };

            _log.Information(e, "HTTP request for document #{DocumentNumber} returned {Status} status", requestMessage.DocumentNumber,
                e.HttpStatusCode);
            
            return MessageStatus.AttemptsCompleted;
        }

        // Unlike the other strategies, an explicit current bank status is passed when the status
        // requests are created.
        await _statusService.CreateStatusRequestAsync(userId, requestMessage,
            currentBankStatus: BankStatus.ErrorPayroll200,
            cancellationToken: cancellationToken);

        _log.Information("Status requests will be created for document: {DocumentNumber}, user id #{Id}",
            requestMessage.DocumentNumber, user.OrganizationCredentialsId);

        // The bank's response bytes are kept unchanged; if the status request creation above
        // throws, this assignment never happens.
        requestMessage.Response = new ResponseMessageEntity
        {
            MessageType = BrasaTroMessageType.PayrollImportStrategy,
            Content = response
        };

        // The attempts are not closed here; the outcome is left to the status requests created
        // above.
        return MessageStatus.WaitingConfirmation;
    }
}
