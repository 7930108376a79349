using CYRIBEX.TransitAgent.Adapter.Interfaces.Configuration;
using CYRIBEX.TransitAgent.Adapter.Services.Grpc;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Gateway.Services.Grpc.Message;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Adapter;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Grpc;

/// <summary>
/// The gateway's messages: a RaiffeisenExchangeMessage is stored as a request message of the user it names;
/// its answer goes back in a RaiffeisenExchangeMessage of the response's type.
/// </summary>
public class AdapterMessageGrpcService(UnitOfWork unitOfWork, IConfigurationService configurationService)
    : AdapterMessageGrpcServiceBase<UnitOfWork, RequestMessageEntity, RaiffeisenMessageType>(unitOfWork, configurationService)
{
    protected override string[]? IncludeProperties => ["Response", "User", "StatusHistory"];

    protected override async Task<RequestMessageEntity> CreateRequestMessageAsync(Envelope envelope, CancellationToken cancellationToken)
    {
        var message = envelope.Content.ToByteArray().ToModel<RaiffeisenExchangeMessage>();
        var user = await UnitOfWork.UserRepository.GetEntityAsync(u => u.Hash == message.UserHash, cancellationToken: cancellationToken);
        return new RequestMessageEntity
        {
            DocumentNumber = string.IsNullOrEmpty(message.DocumentNumber) ? envelope.ExternalId : message.DocumentNumber,
            MessageType = message.MessageType,
            Content = message.MessageContent,
            UserId = user?.Id
        };
    }

    protected override byte[] CreateResponseContent(RequestMessageEntity request) => new RaiffeisenExchangeMessage
    {
        DocumentNumber = request.DocumentNumber!,
        MessageType = request.Response!.MessageType,
        UserHash = request.User?.Hash!,
        MessageContent = request.Response.Content
    }.ToBlob();
}
