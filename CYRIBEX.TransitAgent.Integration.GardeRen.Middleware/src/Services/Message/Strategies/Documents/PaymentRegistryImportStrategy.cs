/*
 * Posts a payment registry document, together with sign fields from ISignService, to the payment
 * registry endpoint using the user's access token and credentials id. A transport failure or an
 * error response is stored on the request's Response as a PaymentCreationError status and ends the
 * attempts. HTTP 429 is the exception: it returns WaitingSend without touching Response. On
 * success it creates status requests through IStatusService, stores the raw response body under
 * the Payment type, and returns WaitingConfirmation. The user is loaded before the try, so a
 * lookup failure propagates instead of becoming a status.
 */
using Microsoft.EntityFrameworkCore;
using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Consts;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http.Exceptions;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message.Services;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Status;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Common;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;
using Serilog;
using System.Text;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message.Strategies.Documents;

/// <summary>
/// Payment registry import strategy.
/// </summary>
public class PaymentRegistryImportStrategy : IMessageImportStrategy
{
    #region ' Fields '
    private readonly IApiClient _client;
    private readonly IStatusService _statusService;
    private readonly IUnitOfWork _unitOfWork;
    /// <summary>
    /// Supplies the sign fields that go with the registry post; the plain payment strategy has no
    /// such dependency.
    /// </summary>
    private readonly ISignService _signService;
    #endregion

    #region ' Properties '
    /// <summary>
    /// Static, as in PaymentImportStrategy, so the endpoint can be read without an instance.
    /// </summary>
    public static string Endpoint => EndPoints.PAYMENT_REGISTRY;

    public BrasaTroMessageType MessageType => BrasaTroMessageType.PaymentRegistryImportStrategy;
    private readonly ILogger _log = Log.ForContext<PaymentRegistryImportStrategy>();
    #endregion

    /// <summary>
    /// Constructor. Creates a new instance of a payment registry import strategy.
    /// </summary>
    /// <param name="client">HTTP-client.</param>
    /// <exception cref="ArgumentNullException"></exception>
    public PaymentRegistryImportStrategy(IStatusService statusService, IApiClient client, IUnitOfWork unitOfWork, ISignService signService)
    {
        _statusService = statusService ?? throw new ArgumentNullException(nameof(statusService));
        _client = client ?? throw new ArgumentNullException(nameof(client));
        _unitOfWork = unitOfWork ?? throw new ArgumentNullException(nameof(unitOfWork));
        _signService = signService ?? throw new ArgumentNullException(nameof(signService));
    }

    /// <inheritdoc />
    public async Task<MessageStatus> ExecuteAsync(RequestMessageEntity requestMessage,
        int userId, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(requestMessage, nameof(requestMessage));

        // A missing or failing user lookup is not caught here; only the HTTP call below is
        // guarded.
        var user = await _unitOfWork.UserRepository.GetEntityAsync(_ => _.Id == userId,
            cancellationToken: cancellationToken);

        byte[] response;

        try
        {
            // Sign fields are prepared from the request before the post, so an exception from
            // PrepareSignFields escapes the HTTP catch blocks.
            response = await _client.SecuredPostWithAccessTokenAsync(
                Endpoint,
                requestMessage.Content,
                user.AccessToken,
                user.OrganizationCredentialsId,
                requestMessage,
                signFields: _signService.PrepareSignFields(requestMessage),
                cancellationToken: cancellationToken);
        }
        catch (HttpRequestException hre)
        {
            // A transport failure has no body to decode, so the exception message becomes the
            // status text.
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
            // No status checks are scheduled on this path, so a transport failure ends the
            // attempts, as in the other payment strategies.
            return MessageStatus.AttemptsCompleted;
        }
        catch (HttpResponseException e)
        {
            // Too Many Requests is checked first, before the body is read, so a throttled send
            // leaves Response as it was and the message stays in WaitingSend instead of being
            // closed.
            if (e.HttpStatusCode == System.Net.HttpStatusCode.TooManyRequests)
            {
                _log.Information(e, "HTTP request for document #{DocumentNumber} returned {Status} status", requestMessage.DocumentNumber,
                    e.HttpStatusCode);
                return MessageStatus.WaitingSend;
            }

            // For any other error code, the body is read and decoded as UTF-8 to become the status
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
                MessageType = BrasaTroMessageType.Payment,
                Content = newStatus.ToBlob()
            };

            _log.Information(e, "HTTP request for document #{DocumentNumber} returned {Status} status", requestMessage.DocumentNumber,
                e.HttpStatusCode);
            
            // Any error other than 429 ends the attempts.
            return MessageStatus.AttemptsCompleted;
        }

        // Reached only when the post returned normally; status request creation comes before
        // Response is set, so if it throws, Response stays unset.
        await _statusService.CreateStatusRequestAsync(userId, requestMessage,
            cancellationToken: cancellationToken);

        _log.Information("Status requests will be created for document: {DocumentNumber}, user id #{Id}",
            requestMessage.DocumentNumber, user.OrganizationCredentialsId);

        // The bank's response bytes are stored as they are, under the same Payment type that the
        // error statuses above use.
        requestMessage.Response = new ResponseMessageEntity
        {
            MessageType = BrasaTroMessageType.Payment,
            Content = response
        };

        return MessageStatus.WaitingConfirmation;
    }
}
