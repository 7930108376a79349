using System.Text;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Common;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message.Status.Processors;

/// <summary>
/// Asks the bank (secured GET on Endpoint, the document's api id, else its external id, as IdArgument) for a
/// document's status, keeps it on the request as a CommonStatus with the bank's reply as Meta, and returns it.
/// </summary>
public abstract class StatusRequestProcessorBase : IStatusRequestProcessor
{
    protected readonly IApiClient _client;
    protected readonly IUnitOfWork _unitOfWork;

    protected StatusRequestProcessorBase(IApiClient client, IUnitOfWork unitOfWork)
    {
        _client = client ?? throw new ArgumentNullException(nameof(client));
        _unitOfWork = unitOfWork ?? throw new ArgumentNullException(nameof(unitOfWork));
    }

    public abstract BrasaTroMessageType Type { get; }

    protected abstract string Endpoint { get; }

    protected abstract string IdArgument { get; }

    protected abstract (BankStatus Status, string RecordId) Parse(byte[] response);

    public async Task<BankStatus> ExecuteAsync(StatusRequestEntity statusRequest, RequestMessageEntity requestEntity, int userId,
        CancellationToken cancellationToken = default)
    {
        var user = await _unitOfWork.UserRepository.GetEntityAsync(u => u.Id == userId, cancellationToken: cancellationToken);
        var response = await _client.SecuredGetWithAccessTokenAsync(
            Endpoint,
            user.AccessToken,
            user.OrganizationCredentialsId,
            requestEntity,
            new Dictionary<string, object> { [IdArgument] = statusRequest.ApiId ?? statusRequest.ExternalId },
            cancellationToken);

        var (status, recordId) = Parse(response);
        requestEntity.Response = new ResponseMessageEntity
        {
            MessageType = BrasaTroMessageType.CommonStatus,
            Content = new CommonStatus
            {
                ParentDocumentNumber = requestEntity.DocumentNumber,
                BankStatus = status,
                CreateDateTime = DateTime.Now,
                RecordId = recordId,
                Meta = Encoding.UTF8.GetString(response)
            }.ToBlob()
        };

        return status;
    }
}
