/*
 * Turns each envelope from the gateway into a request message row and turns processed rows back
 * into reply blobs; the base class drives both directions and calls the overrides here. Incoming
 * content is deserialised into a BrasaTroExchangeMessage, its user hash is resolved through the
 * cached user repository, and its signs are copied into sign rows. Outgoing replies are built from
 * the stored response when there is one, which is why the response and the user are loaded with
 * each message.
 */
using System.Linq.Expressions;
using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Adapter.Interfaces.Configuration;
using CYRIBEX.TransitAgent.Adapter.Services.Grpc;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Gateway.Services.Grpc.Message;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Adapter;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;
using Grpc.Core;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Grpc;

/// <summary>
/// Takes the documents the gateway delivers (a BrasaTroExchangeMessage each) and hands back the responses of those
/// that are processed.
/// </summary>
public class AdapterMessageGrpcService : AdapterMessageGrpcServiceBase<UnitOfWork, RequestMessageEntity, BrasaTroMessageType>
{
    public AdapterMessageGrpcService(UnitOfWork unitOfWork, IConfigurationService configurationService)
        : base(unitOfWork, configurationService)
    {
    }

    /// <summary>
    /// CreateResponseContent reads Response and User.Hash; without these includes, request.User
    /// would not be loaded.
    /// </summary>
    protected override string[]? IncludeProperties =>
        new[] { nameof(RequestMessageEntity.Response), nameof(RequestMessageEntity.User), nameof(RequestMessageEntity.StatusHistory) };

    // The status requests the terminal asks for are answered at once, so they are not handed back again.
    protected override Expression<Func<RequestMessageEntity, bool>> NotConfirmedResponses =>
        e => e.MessageType != BrasaTroMessageType.Status
             && (e.Status == MessageStatus.AttemptsCompleted || e.Status == MessageStatus.WaitingConfirmation
                 || e.Status == MessageStatus.D6 || e.Status == MessageStatus.Success || e.Status == MessageStatus.Failed
                 || e.Status == MessageStatus.SendToTerminal);

    protected override async Task<RequestMessageEntity> CreateRequestMessageAsync(Envelope envelope, CancellationToken cancellationToken)
    {
        var message = envelope.Content.ToByteArray().ToModel<BrasaTroExchangeMessage>();
        // A missing hash is looked up as an empty string rather than null; an unknown user ends
        // the call with gRPC NotFound, and no row is created.
        var userId = await UnitOfWork.UserRepository.GetUserIdAsync(message.UserHash ?? string.Empty, cancellationToken)
                     ?? throw new RpcException(new global::Grpc.Core.Status(StatusCode.NotFound,
                         $"User not found for document #{message.DocumentNumber}"));

        // DocumentNumber falls back to the envelope's ExternalId, and absent signs become an empty
        // list rather than null.
        return new RequestMessageEntity
        {
            DocumentNumber = message.DocumentNumber ?? envelope.ExternalId,
            MessageType = message.MessageType,
            Content = message.MessageContent,
            UserId = userId,
            Signs = (message.DocumentSigns ?? Array.Empty<BrasaTroDocumentSign>()).Select(s => new RequestMessageSignEntity
            {
                Number = s.Number,
                CertificateSerialNumber = s.CertificateSerialNumber,
                Signature = s.Signature,
                Group = s.Group
            }).ToList()
        };
    }

    /// <summary>
    /// A message with no response yet is sent back with its own type and empty content, under the
    /// same document number and user hash.
    /// </summary>
    protected override byte[] CreateResponseContent(RequestMessageEntity request)
        => new BrasaTroExchangeMessage
        {
            DocumentNumber = request.DocumentNumber!,
            MessageType = request.Response?.MessageType ?? request.MessageType,
            UserHash = request.User.Hash,
            MessageContent = request.Response?.Content ?? Array.Empty<byte>()
        }.ToBlob();
}
