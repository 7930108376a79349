using CYRIBEX.TransitAgent.Gateway.Database.Entities;

namespace CYRIBEX.TransitAgent.Gateway.Services.Queue;

/// <summary>
/// Очередь отправки исходящих сообщений.
/// </summary>
public interface ISendQueueService
{
    /// <summary>
    /// Запустить обработку очереди (does not end until cancelled).
    /// </summary>
    Task StartAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Поставить сообщение в очередь.
    /// </summary>
    void Enqueue(OutboxMessageEntity message);
}
