/*
 * Sends a payroll to payment through its endpoint using the user's access token and credentials
 * id. The bank's success reply is discarded, and only whether the call threw decides the path
 * taken. Failures become a PaymentCreationError CommonStatus on the request's Response and end the
 * attempts. On success it creates status requests through IStatusService, stores the request's own
 * content as the Response, and returns WaitingConfirmation, leaving the final outcome to later
 * status checks.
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
using System.Text;
using Serilog;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message.Strategies.Documents;
/// <summary>
/// Payroll payment strategy.
/// </summary>
public class PayrollPaymentStrategy : IMessageImportStrategy
{
    #region ' Fields '
    private readonly IApiClient _client;
    private readonly IStatusService _statusService;
    private readonly IUnitOfWork _unitOfWork;
    #endregion

    #region ' Properties '
    /// <summary>
    /// An instance property, as in PayrollImportStrategy; this endpoint is the payment step that
    /// follows payroll creation.
    /// </summary>
    public string Endpoint => EndPoints.SEND_TO_PAYMENT_PAYROLL;
    public BrasaTroMessageType MessageType => BrasaTroMessageType.PayrollPaymentImportStrategy;
    private readonly ILogger _log = Serilog.Log.ForContext<PayrollPaymentStrategy>();
    #endregion

    /// <summary>
    /// Constructor. Creates a new instance of a payroll payment strategy.
    /// </summary>
    /// <param name="client">HTTP-client.</param>
    /// <exception cref="ArgumentNullException"></exception>
    public PayrollPaymentStrategy(IStatusService statusService, IApiClient client, IUnitOfWork unitOfWork)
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

        // The user is loaded before the try, so a failed lookup is not converted into an error
        // status.
        var user = await _unitOfWork.UserRepository.GetEntityAsync(_ => _.Id == userId,
            cancellationToken: cancellationToken);

        try
        {
            // The returned bytes are not kept; a normal return is taken as success, and any other
            // exception type escapes the catch blocks.
            await _client.SecuredPostWithAccessTokenAsync(
                Endpoint,
                requestMessage.Content,
                user.AccessToken,
                user.OrganizationCredentialsId,
                requestMessage,
                cancellationToken: cancellationToken);
        }
        catch (HttpRequestException hre)
        {
            // Without a response body, the transport exception message is the only error text
            // available for the status.
            var newStatus = new CommonStatus
            {
                ParentDocumentNumber = requestMessage.DocumentNumber,
                BankStatus = BankStatus.PaymentCreationError,
                Message = hre.Message,
                CreateDateTime = DateTime.Now
            };

            requestMessage.Response = new ResponseMessageEntity
            {
                MessageType = BrasaTroMessageType.PayrollPaymentImportStrategy,
                Content = newStatus.ToBlob()
            };

            Serilog.Log.Information(hre, "HTTP request for document #{DocumentNumber} exception. {message}", requestMessage.DocumentNumber,
                hre.Message);
            return MessageStatus.AttemptsCompleted;
        }
        catch (HttpResponseException e)
        {
            // The body goes into a local rather than a shared response variable, because nothing
            // after the try uses the server's bytes.
            var content = await e.HttpContent.ReadAsByteArrayAsync(cancellationToken);
            var newStatus = new CommonStatus
            {
                ParentDocumentNumber = requestMessage.DocumentNumber,
                Message = Encoding.UTF8.GetString(content),
                BankStatus = BankStatus.PaymentCreationError,
                CreateDateTime = DateTime.Now
            };

            requestMessage.Response = new ResponseMessageEntity
            {
                MessageType = BrasaTroMessageType.PayrollPaymentImportStrategy,
                Content = newStatus.ToBlob()
            };

            _log.Information(e, "HTTP request for document #{DocumentNumber} returned {Status} status", requestMessage.DocumentNumber,
                e.HttpStatusCode);
            
            return MessageStatus.AttemptsCompleted;
        }

        // Status request creation comes before Response is set, so a failure here leaves the
        // request without a Response.
        await _statusService.CreateStatusRequestAsync(userId, requestMessage,
            cancellationToken: cancellationToken);

        _log.Information("Status requests will be created for document: {DocumentNumber}, user id #{Id}",
            requestMessage.DocumentNumber, user.OrganizationCredentialsId);

        // Because the bank's reply was discarded, Response echoes the request body itself; a
        // reader of Response gets back what was sent, not what the bank answered.
        requestMessage.Response = new ResponseMessageEntity
        {
            MessageType = BrasaTroMessageType.PayrollPaymentImportStrategy,
            Content = requestMessage.Content
        };

        return MessageStatus.WaitingConfirmation;
    }
}
