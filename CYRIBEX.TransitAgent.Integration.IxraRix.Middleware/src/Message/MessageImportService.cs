/*
 * Every two seconds, finds request messages in status ReceivedOnAdapter and imports them one by
 * one, lowest id first. ProcessAsync only takes a snapshot of the ids in a short-lived scope.
 * ImportAsync then reloads each message in its own scope, picks the one IMessageImportStrategy for
 * its type and records the status it returns. Any failure other than cancellation becomes
 * ProcessingErrorOnAdapter with a rejected status response, so the message leaves the queue
 * instead of being retried. AddStatus is shared with StatusRequestService, so both keep Status and
 * StatusHistory in step.
 */
using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Adapter.Services;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Message.Helpers;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Message.Strategies;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums;
using Microsoft.Extensions.DependencyInjection;
using Serilog;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Message;

/// <summary>
/// Takes each request message the gateway delivered, runs the import strategy of its message type for its user, and
/// keeps the status and the reply; a message with a reply is left for the gateway to collect.
/// </summary>
public class MessageImportService : PeriodicServiceBase
{
    public static readonly TimeSpan Period = TimeSpan.FromSeconds(2);

    private readonly IServiceScopeFactory _scopeFactory;
    private readonly ILogger _log = Log.ForContext<MessageImportService>();

    public MessageImportService(IServiceScopeFactory scopeFactory)
        : base(Period, "Processing messages")
    {
        _scopeFactory = scopeFactory ?? throw new ArgumentNullException(nameof(scopeFactory));
    }

    public override async Task ProcessAsync(CancellationToken cancellationToken = default)
    {
        long[] ids;
        using (var scope = _scopeFactory.CreateScope())
        {
            // Only ids are read, so this scope can be disposed before any import starts.
            ids = (await scope.ServiceProvider.GetRequiredService<IUnitOfWork>().RequestMessageRepository.GetEntitiesAsync(
                mapper: m => m.Id,
                predicate: m => m.Status == MessageStatus.ReceivedOnAdapter,
                orderBy: q => q.OrderBy(m => m.Id),
                cancellationToken: cancellationToken)).ToArray();
        }

        foreach (var id in ids)
        {
            // A scope per message, so that one failure leaves the others' changes alone.
            using var scope = _scopeFactory.CreateScope();
            await ImportAsync(scope.ServiceProvider, id, cancellationToken);
        }
    }

    private async Task ImportAsync(IServiceProvider services, long id, CancellationToken cancellationToken)
    {
        var unitOfWork = services.GetRequiredService<IUnitOfWork>();
        // Response and StatusHistory are loaded because the import may set a reply and always
        // appends history. The id comes from the snapshot, hence the null-forgiving operator.
        var message = (await unitOfWork.RequestMessageRepository.GetEntityAsync(m => m.Id == id,
            new[] { nameof(RequestMessageEntity.Response), nameof(RequestMessageEntity.StatusHistory) }, cancellationToken))!;

        MessageStatus status;
        string? error = null;
        try
        {
            // SingleOrDefault throws if two strategies share a message type. Like a missing
            // strategy, that is caught below and marks the message as an error.
            var strategy = services.GetServices<IMessageImportStrategy>().SingleOrDefault(s => s.MessageType == message.MessageType)
                           ?? throw new NotSupportedException($"No import strategy for message type {message.MessageType}");
            var userId = message.UserId ?? throw new InvalidOperationException("The message's user is not signed in");
            status = await strategy.ExecuteAsync(message, userId, cancellationToken);
        }
        catch (Exception e) when (!cancellationToken.IsCancellationRequested)
        {
            // The filter excludes cancellation, so on shutdown the exception escapes and nothing
            // is saved, leaving the message ReceivedOnAdapter for the next run.
            _log.Error(e, "Document #{DocumentNumber} was not processed: {Message}", message.DocumentNumber, e.Message);
            status = MessageStatus.ProcessingErrorOnAdapter;
            error = e.Message;
            message.Response = MessageStatusHelper.CreateStatusResponse(message.DocumentNumber!, BankStatus.Rejected, e.Message);
        }

        _log.Information("Document #{DocumentNumber} ({MessageType}) processed with status {Status}",
            message.DocumentNumber, message.MessageType, status);
        AddStatus(message, status, error);
        // Only a message with a reply is marked ready for the gateway; without one it keeps the
        // strategy's status.
        if (message.Response != null)
        {
            AddStatus(message, MessageStatus.ReadyToSendFromAdapter, null);
        }

        // CancellationToken.None ensures a finished import is stored even if shutdown begins
        // meanwhile.
        await unitOfWork.SaveAsync(CancellationToken.None);
    }

    /// <summary>
    /// Sets the current status and appends a matching history entry stamped with local time, so
    /// Status always equals the newest entry added here.
    /// </summary>
    internal static void AddStatus(RequestMessageEntity message, MessageStatus status, string? description)
    {
        message.Status = status;
        message.StatusHistory.Add(new RequestMessageStatusHistoryEventEntity
        {
            Status = status,
            DateTime = DateTime.Now,
            Description = description
        });
    }
}
