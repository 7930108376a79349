/*
 * Stores and removes exchange messages, opening a new unit of work in each call. AddAsync writes
 * an outgoing message to the outbox repository, saves it, and only then puts the saved entity on
 * the send queue. GetAsync and DeleteAsync work on the inbox repository instead: one reads up to a
 * limit with duplicates removed, the other deletes the inbox rows that match a set of external ids
 * for one adapter. Messages added here are therefore never the ones read or deleted here.
 */
using CYRIBEX.TransitAgent.Gateway.Database.Entities;
using CYRIBEX.TransitAgent.Gateway.Database.Repositories;
using CYRIBEX.TransitAgent.Gateway.Model;
using CYRIBEX.TransitAgent.Gateway.Services.Queue;
using Serilog;

namespace CYRIBEX.TransitAgent.Gateway.Services.Message;

/// <summary>
/// Message storage service
/// </summary>
public class MessageStorageService : IMessageStorageService
{
    private readonly IUnitOfWorkFactory _unitOfWorkFactory;
    private readonly ISendQueueService _sendQueueService;
    private readonly ILogger _log = Log.ForContext<MessageStorageService>();

    /// <summary>
    /// Constructor
    /// </summary>
    public MessageStorageService(IUnitOfWorkFactory unitOfWorkFactory, ISendQueueService sendQueueService)
    {
        _unitOfWorkFactory = unitOfWorkFactory ?? throw new ArgumentNullException(nameof(unitOfWorkFactory));
        _sendQueueService = sendQueueService ?? throw new ArgumentNullException(nameof(sendQueueService));
    }

    /// <summary>
    /// Get messages
    /// </summary>
    public async Task<IExchangeMessage[]> GetAsync(int limit, CancellationToken cancellationToken = default)
    {
        // The unit of work lives only for this call and is disposed when the method returns.
        using var unitOfWork = _unitOfWorkFactory.Create();

        // The limit is applied before duplicates are removed, so fewer rows than the limit may
        // come back: with limit 10 and two rows sharing the same ExternalId and AdapterId, 9 are
        // returned.
        var entries = await unitOfWork.InboxMessageRepository.GetEntitiesAsync(take: limit, noTracking: true,
            cancellationToken: cancellationToken);

        // Getting unique messages
        return entries
            .DistinctBy(e => (e.ExternalId, e.AdapterId))
            .ToArray();
    }

    /// <summary>
    /// Add message
    /// </summary>
    public async Task AddAsync(IExchangeMessage message, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(message);

        using var unitOfWork = _unitOfWorkFactory.Create();

        var transitMessage = new OutboxMessageEntity
        {
            ExternalId = message.ExternalId,
            AdapterId = message.AdapterId,
            Content = message.Content
        };

        await unitOfWork.OutboxMessageRepository.AddAsync(transitMessage, cancellationToken);
        // If saving throws, the method exits before the enqueue below, so an unsaved message never
        // reaches the send queue.
        await unitOfWork.SaveAsync(cancellationToken);

        _log.Information("Message for [{ChannelId}], externalId: {ExternalId} was saved with id #{Id}",
            transitMessage.AdapterId, transitMessage.ExternalId, transitMessage.Id);

        // The entity is enqueued after the save, so its Id, as logged above, is read after
        // SaveAsync.
        _sendQueueService.Enqueue(transitMessage);
    }
    
    /// <summary>
    /// Delete messages
    /// </summary>
    public async Task DeleteAsync(string[] externalIds, int adapterId, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(externalIds);
        
        using var unitOfWork = _unitOfWorkFactory.Create();

        // Only rows of this adapter whose external id is in the list match; listing the same id
        // twice still deletes its rows once.
        var entries = await unitOfWork.InboxMessageRepository.GetEntitiesAsync(
            message => externalIds.Contains(message.ExternalId) && message.AdapterId == adapterId,
            cancellationToken: cancellationToken);
        
        // When nothing matches, the method logs and returns without calling SaveAsync.
        if (!entries.Any())
        {
            _log.Information("Not found messages with externalIds: {ExternalIds} adapter id #{AdapterId}",
                string.Join(", ", externalIds), adapterId);
            return;
        }

        unitOfWork.InboxMessageRepository.RemoveRange(entries.ToArray());

        await unitOfWork.SaveAsync(cancellationToken);

        // The ids are read from the removed entities after the save, only for the log line.
        var ids = entries.Select(e => e.Id).ToArray();
        _log.Information("Deleted {Count} #IDs [{Ids}] messages, adapter id #{AdapterId}, external id: {ExteranlId}",
            entries.Count(), string.Join(", ", ids), adapterId, string.Join(", ", externalIds));
    }
}
