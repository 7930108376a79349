using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Common.Extensions;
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
/// A currency-control document: sent signed over mutual TLS to Endpoint; on success a status request is scheduled
/// under the document's id (GetApiId) and the reply is kept (GetResponseBlob); a failure is kept as a CommonStatus
/// with ErrorStatus and the bank's text, and ends the attempts.
/// </summary>
public abstract class BaseImportStrategy : IMessageImportStrategy
{
    protected readonly IStatusService _statusService;
    protected readonly IApiClient _client;
    protected readonly IUnitOfWork _unitOfWork;
    protected readonly ISignService _signService;

    protected BaseImportStrategy(IStatusService statusService, IApiClient client, IUnitOfWork unitOfWork, ISignService signService)
    {
        _statusService = statusService ?? throw new ArgumentNullException(nameof(statusService));
        _client = client ?? throw new ArgumentNullException(nameof(client));
        _unitOfWork = unitOfWork ?? throw new ArgumentNullException(nameof(unitOfWork));
        _signService = signService ?? throw new ArgumentNullException(nameof(signService));
    }

    public abstract string Endpoint { get; }

    public abstract BrasaTroMessageType MessageType { get; }

    public abstract BrasaTroMessageType ResponseMessageType { get; }

    public abstract MessageStatus MessageStatus { get; }

    public abstract BankStatus ErrorStatus { get; }

    protected abstract ILogger Log { get; }

    protected abstract byte[] GetResponseBlob(RequestMessageEntity request, byte[] response);

    protected abstract string GetApiId(byte[] request);

    public virtual async Task<MessageStatus> ExecuteAsync(RequestMessageEntity requestMessage, int userId,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(requestMessage, nameof(requestMessage));

        var user = await _unitOfWork.UserRepository.GetEntityAsync(_ => _.Id == userId, cancellationToken: cancellationToken);

        byte[] response;
        try
        {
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
            SetError(requestMessage, hre.Message);
            Log.Information(hre, "HTTP request for document #{DocumentNumber} exception. {message}", requestMessage.DocumentNumber, hre.Message);
            return MessageStatus.AttemptsCompleted;
        }
        catch (HttpResponseException e)
        {
            SetError(requestMessage, Encoding.UTF8.GetString(await e.HttpContent.ReadAsByteArrayAsync(cancellationToken)));
            Log.Information(e, "HTTP request for document #{DocumentNumber} returned {Status} status", requestMessage.DocumentNumber, e.HttpStatusCode);
            return MessageStatus.AttemptsCompleted;
        }

        await _statusService.CreateStatusRequestAsync(userId, requestMessage, apiId: GetApiId(requestMessage.Content),
            cancellationToken: cancellationToken);

        requestMessage.Response = new ResponseMessageEntity
        {
            MessageType = ResponseMessageType,
            Content = GetResponseBlob(requestMessage, response)
        };

        return MessageStatus;
    }

    private void SetError(RequestMessageEntity requestMessage, string message)
    {
        requestMessage.Response = new ResponseMessageEntity
        {
            MessageType = ResponseMessageType,
            Content = new CommonStatus
            {
                ParentDocumentNumber = requestMessage.DocumentNumber,
                BankStatus = ErrorStatus,
                Message = message,
                CreateDateTime = DateTime.Now
            }.ToBlob()
        };
    }
}
