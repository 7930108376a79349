/*
 * Sends an outgoing bank letter request to the bank API for a user and turns every outcome into a
 * CommonStatus stored on the request's Response. It loads the user to get the access token and
 * credentials id, asks ISignService for sign fields built from the request, and posts the request
 * content. A transport failure or an error response becomes an Error status, with the exception
 * message or the response body as its text. A successful response is parsed for the new record id
 * and becomes a Success status. Every path returns AttemptsCompleted, so no status requests are
 * created for this message type.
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
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.BankLetter;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Common;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;
using Serilog;
using System.Text;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message.Strategies.Documents;

/// <summary>
/// Outgoing bank letter import strategy.
/// </summary>
public class OutgoingBankLetterImportStrategy : IMessageImportStrategy
{
    #region ' Fields '
    /// <summary>
    /// Protected, so a subclass that overrides the virtual ExecuteAsync can reuse the client and
    /// the unit of work.
    /// </summary>
    protected readonly IApiClient _client;
    protected readonly IUnitOfWork _unitOfWork;
    private readonly ISignService _signService;
    #endregion

    #region ' Properties '
    /// <inheritdoc />
    public BrasaTroMessageType MessageType => BrasaTroMessageType.OutgoingBankLetterRequest;

    /// <summary>
    /// Builds a contextual logger each time it is read, tagging log events with this type as their
    /// source context.
    /// </summary>
    protected ILogger Log => Serilog.Log.ForContext<OutgoingBankLetterImportStrategy>();

    #endregion

    /// <summary>
    /// Constructor. Creates a new instance of a outgoing letter import strategy.
    /// </summary>
    /// <param name="client">HTTP-client.</param>
    /// <param name="unitOfWork">Unit of work.</param>
    /// <exception cref="ArgumentNullException"></exception>
    public OutgoingBankLetterImportStrategy(IApiClient client, IUnitOfWork unitOfWork, ISignService signService)
    {
        _client = client ?? throw new ArgumentNullException(nameof(client));
        _unitOfWork = unitOfWork ?? throw new ArgumentNullException(nameof(unitOfWork));
        // All three dependencies are checked here, so a missing one fails when the strategy is
        // created rather than while a message is being processed.
        _signService = signService ?? throw new ArgumentNullException(nameof(signService));
    }

    /// <inheritdoc />
    public virtual async Task<MessageStatus> ExecuteAsync(RequestMessageEntity requestMessage,
        int userId, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(requestMessage, nameof(requestMessage));

        byte[] response;

        try
        {
            // The user lookup sits inside the try, but only the two HTTP exception types are
            // caught, so a repository failure propagates to the caller instead of becoming an
            // error status.
            var user = await _unitOfWork.UserRepository.GetEntityAsync(_ => _.Id == userId,
            cancellationToken: cancellationToken);
            // Sign fields are computed from the request before the call, and the request entity is
            // passed to the client along with its raw content.
            response = await _client.SecuredPostWithAccessTokenAsync(
                  EndPoints.OUTGOING_BANK_LETTER,
                   requestMessage.Content,
                   user.AccessToken,
                   user.OrganizationCredentialsId,
                   requestMessage,
                   signFields: _signService.PrepareSignFields(requestMessage),
                   cancellationToken: cancellationToken);
        }
        catch (HttpRequestException hre)
        {
            // A transport-level failure has no response body, so the exception message becomes the
            // status text; CreateDateTime is local time, not UTC.
            var newStatus = new CommonStatus
            {
                ParentDocumentNumber = requestMessage.DocumentNumber,
                BankStatus = BankStatus.Error,
                Message = hre.Message,
                CreateDateTime = DateTime.Now
            };

            requestMessage.Response = new ResponseMessageEntity
            {
                MessageType = BrasaTroMessageType.CommonStatus,
                Content = newStatus.ToBlob()
            };

            Log.Information(hre, "HTTP request for document #{DocumentNumber} exception. {message}",
                requestMessage.DocumentNumber,
                hre.Message);
            
            return MessageStatus.AttemptsCompleted;
        }
        catch (HttpResponseException e)
        {
            // The error body is read as bytes and decoded as UTF-8 for the status message,
            // whatever content type the server sent.
            response = await e.HttpContent.ReadAsByteArrayAsync(cancellationToken);
            
            var newStatus = new CommonStatus
            {
                ParentDocumentNumber = requestMessage.DocumentNumber,
                Message = Encoding.UTF8.GetString(response),
                BankStatus = BankStatus.Error,
                CreateDateTime = DateTime.Now
            };

            requestMessage.Response = new ResponseMessageEntity
            {
                MessageType = BrasaTroMessageType.CommonStatus,
                Content = newStatus.ToBlob()
            };

            Log.Information(e, "HTTP request for document #{DocumentNumber} returned {Status} status", requestMessage.DocumentNumber,
                e.HttpStatusCode);
            
            return MessageStatus.AttemptsCompleted;
        }

        // Only a successful response reaches this point; its body is deserialized and its Id is
        // kept as the RecordId of the status.
        var letterResponse = response.ToModel<OutgoingBankLetterResponse>();
        
        var successStatus = new CommonStatus
        {
            ParentDocumentNumber = requestMessage.DocumentNumber,
            BankStatus = BankStatus.Success,
            CreateDateTime = DateTime.Now,
            RecordId = letterResponse.Id
        };

        requestMessage.Response = new ResponseMessageEntity
        {
            MessageType = BrasaTroMessageType.CommonStatus,
            Content = successStatus.ToBlob()
        };

        // Success also ends the attempts; unlike the payment strategies, no status requests are
        // scheduled to follow up.
        return MessageStatus.AttemptsCompleted;
    }
}
