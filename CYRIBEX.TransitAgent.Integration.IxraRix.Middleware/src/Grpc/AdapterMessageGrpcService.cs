/*
 * Fills in the two hooks of AdapterMessageGrpcServiceBase. CreateRequestMessageAsync unpacks the
 * envelope into a RequestMessageEntity in status ReceivedOnAdapter, which is the status
 * MessageImportService polls for. CreateResponseContent packs the Response that a strategy later
 * stored into a RalmebexExchangeMessage blob.
 */
using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Adapter.Interfaces.Configuration;
using CYRIBEX.TransitAgent.Adapter.Services.Grpc;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Gateway.Services.Grpc.Message;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Adapter;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Grpc;

/// <summary>
/// The adapter side of AdapterMessageService: a RalmebexExchangeMessage from the gateway becomes a request message of
/// its user; a reply goes back as a RalmebexExchangeMessage.
/// </summary>
public class AdapterMessageGrpcService : AdapterMessageGrpcServiceBase<IUnitOfWork, RequestMessageEntity, RalmebexMessageType>
{
    public AdapterMessageGrpcService(IUnitOfWork unitOfWork, IConfigurationService configurationService)
        : base(unitOfWork, configurationService)
    {
    }

    /// <summary>
    /// CreateResponseContent reads Response and User, so both belong in this list.
    /// </summary>
    protected override string[]? IncludeProperties =>
        new[] { nameof(RequestMessageEntity.Response), nameof(RequestMessageEntity.User), nameof(RequestMessageEntity.StatusHistory) };

    protected override async Task<RequestMessageEntity> CreateRequestMessageAsync(Envelope envelope,
        CancellationToken cancellationToken)
    {
        var exchangeMessage = envelope.Content.ToByteArray().ToModel<RalmebexExchangeMessage>();
        // The user is matched by hash. When nothing matches, UserId stays null, and
        // MessageImportService later rejects the message as not signed in.
        var user = (await UnitOfWork.UserRepository.GetEntitiesAsync(predicate: u => u.Hash == exchangeMessage.UserHash,
            cancellationToken: cancellationToken)).FirstOrDefault();
        // An empty or missing document number gets a fresh GUID, so the request and its reply
        // still carry an identifier.
        var request = new RequestMessageEntity
        {
            DocumentNumber = string.IsNullOrEmpty(exchangeMessage.DocumentNumber)
                ? Guid.NewGuid().ToString()
                : exchangeMessage.DocumentNumber,
            MessageType = exchangeMessage.MessageType,
            Content = exchangeMessage.MessageContent,
            UserId = user?.Id,
            Status = MessageStatus.ReceivedOnAdapter
        };
        // The first history entry mirrors the initial status, in the same shape that AddStatus
        // writes for later entries.
        request.StatusHistory.Add(new RequestMessageStatusHistoryEventEntity
        {
            Status = MessageStatus.ReceivedOnAdapter,
            DateTime = DateTime.Now
        });
        return request;
    }

    /// <summary>
    /// Response must already be set (null-forgiving). A request without a user sends a null
    /// UserHash.
    /// </summary>
    protected override byte[] CreateResponseContent(RequestMessageEntity request) => new RalmebexExchangeMessage
    {
        DocumentNumber = request.DocumentNumber!,
        MessageType = request.Response!.MessageType,
        UserHash = request.User?.Hash!,
        MessageContent = request.Response.Content
    }.ToBlob();
}
