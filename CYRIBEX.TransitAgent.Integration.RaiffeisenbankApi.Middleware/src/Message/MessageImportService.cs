using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Adapter.Services;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Message.Helpers;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Message.Strategies;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Enums;
using Microsoft.Extensions.DependencyInjection;
using Serilog;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Message;

/// <summary>
/// Runs the import strategy of its message type for each request message the gateway delivered, and stores the
/// status and the response the strategy leaves; a message with a response is handed back to the gateway. A
/// message that fails (no strategy for its type, no user, an error of the bank) gets a Rejected status response
/// with the error.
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
            ids = (await scope.ServiceProvider.GetRequiredService<IUnitOfWork>().RequestMessageRepository.GetEntitiesAsync(
                mapper: m => m.Id,
                predicate: m => m.Status == MessageStatus.ReceivedOnAdapter,
                orderBy: q => q.OrderBy(m => m.Id),
                cancellationToken: cancellationToken)).ToArray();
        }

        foreach (var id in ids)
        {
            // Each message in a scope of its own, so that one failure leaves the others' changes alone.
            using var scope = _scopeFactory.CreateScope();
            await ProcessAsync(scope.ServiceProvider, id, cancellationToken);
        }
    }

    private async Task ProcessAsync(IServiceProvider services, long id, CancellationToken cancellationToken)
    {
        var unitOfWork = services.GetRequiredService<IUnitOfWork>();
        var message = (await unitOfWork.RequestMessageRepository.GetEntityAsync(m => m.Id == id, cancellationToken: cancellationToken))!;
        MessageStatus status;
        string? error = null;
        try
        {
            var strategy = services.GetServices<IMessageImportStrategy>().SingleOrDefault(s => s.MessageType == message.MessageType)
                           ?? throw new NotSupportedException($"No import strategy for message type {message.MessageType}");
            var userId = message.UserId ?? throw new InvalidOperationException("The message's user is not signed in");
            status = await strategy.ExecuteAsync(message, userId, cancellationToken);
        }
        catch (Exception e) when (!cancellationToken.IsCancellationRequested)
        {
            _log.Error(e, "Message #{DocumentNumber} was not processed: {Message}", message.DocumentNumber, e.Message);
            status = MessageStatus.Failed;
            error = e.Message;
            message.Response = MessageStatusHelper.CreateStatusResponse(message.DocumentNumber!, BankStatus.Rejected, e.Message);
        }

        SetStatus(message, status, error);
        if (message.Response != null)
        {
            message.Response.Id = message.Id;
            SetStatus(message, MessageStatus.ReadyToSendFromAdapter);
        }

        _log.Information("Message #{DocumentNumber} ({MessageType}) processed with status {Status}",
            message.DocumentNumber, message.MessageType, status);
        await unitOfWork.SaveAsync(CancellationToken.None);
    }

    public static void SetStatus(RequestMessageEntity message, MessageStatus status, string? description = null)
    {
        message.Status = status;
        message.StatusHistory.Add(new RequestMessageStatusHistoryEventEntity
        {
            DateTime = DateTime.Now,
            Status = status,
            Description = description
        });
    }
}
