/*
 * Handles one outbox message, identified by id, inside its own DI scope and unit of work. It loads
 * the message, passes it with the scope to the channel for the message's adapter, and then removes
 * it from the outbox. If sending throws after the message was loaded, an ERROR status message sent
 * from the gateway id is added to the inbox. The outbox row is still removed, and both changes are
 * saved together. If the message is not found or loading throws, the job returns without saving
 * anything.
 */
using Microsoft.Extensions.DependencyInjection;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Common.Gateway;
using CYRIBEX.TransitAgent.Gateway.Database.Entities;
using CYRIBEX.TransitAgent.Gateway.Database.Repositories;
using CYRIBEX.TransitAgent.Gateway.Model.Contracts;
using CYRIBEX.TransitAgent.Gateway.Model.Enums;
using CYRIBEX.TransitAgent.Gateway.Services.Channels;
using Serilog;

namespace CYRIBEX.TransitAgent.Gateway.Services.Queue;

/// <summary>
/// Send job
/// </summary>
public class SendJob
{
    /// <summary>
    /// Only the id is held; the entity is loaded fresh from the database in each ExecuteAsync run.
    /// </summary>
    private readonly long _messageId;
    private readonly ILogger _log = Log.ForContext<SendJob>();

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="messageId">Message Id</param>
    public SendJob(long messageId)
    {
        _messageId = messageId;
    }

    /// <summary>
    /// Execute
    /// </summary>
    public async Task ExecuteAsync(IServiceScopeFactory scopeFactory, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(scopeFactory);
        
        _log.Information("Starting send job for message id #{MessageId}", _messageId);
        
        // The scope owns the services resolved below and is also handed to the channel, so both
        // share one set of scoped services.
        using var scope = scopeFactory.CreateScope();

        var unitOfWorkFactory = scope.ServiceProvider.GetRequiredService<IUnitOfWorkFactory>();
        var channelStorageService = scope.ServiceProvider.GetRequiredService<IChannelStorageService>();

        using var unitOfWork = unitOfWorkFactory.Create();

        // Declared outside the try so the catch can tell a failed lookup, where it is still null,
        // from a failed send.
        OutboxMessageEntity? message = null;
        try
        {
            message = await unitOfWork.OutboxMessageRepository
                .GetEntityAsync(message => message.Id == _messageId, cancellationToken: cancellationToken);

            if (message == null)
            {
                _log.Error("Not found message with id #{Id}", _messageId);
                return;
            }

            var channel = channelStorageService.GetChannel(message.AdapterId);
            await channel.SendAsync(scope, message!, cancellationToken);
        }
        catch (Exception ex)
        {
            // A null message here means the lookup itself threw, so there is nothing to report or
            // delete.
            if (message == null)
            {
                _log.Error(ex, ex.Message);
                return;
            }

            // The error status is only added here; it is saved by the SaveAsync below together
            // with the outbox removal.
            await CreateSendingErrorStatusAsync(unitOfWork, message, ex);
        }

        // Reached after a successful send and after a handled send failure, so the job removes the
        // message either way and does not retry it.
        unitOfWork.OutboxMessageRepository.RemoveRange(message);
        // SaveAsync gets no cancellation token here, so the removal and any error status are saved
        // even after the job's token has been cancelled.
        await unitOfWork.SaveAsync();

        _log.Information("Send job has been completed, message with id #{MessageId}, external Id: {ExternalId} has been deleted",
            _messageId, message.ExternalId);
    }

    private async Task CreateSendingErrorStatusAsync(IUnitOfWork unitOfWork, OutboxMessageEntity message, Exception exception)
    {
        // The status keeps the message's ExternalId and uses it as ConversationId, but its
        // AdapterId is the gateway id. This is the inbox entry that MessageStorageService.GetAsync
        // later returns.
        var inboxMessage = new InboxMessageEntity()
        {
            ExternalId = message.ExternalId,
            AdapterId = Consts.GATEWAY_ID,
            Content = new GatewayStatusMessage()
            {
                ConversationId = message.ExternalId,
                Severity = Severity.ERROR,
                Message = exception.Message
            }.ToBlob()
        };

        await unitOfWork.InboxMessageRepository.AddAsync(inboxMessage);
        _log.Information(exception, "Created error message status, external Id: {ExternalId}, message: {Message}",
            message.ExternalId, exception.Message);
    }
}
