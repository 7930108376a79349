using Microsoft.Extensions.Hosting;

namespace CYRIBEX.TransitAgent.Gateway.Services.Queue;

/// <summary>
///   Представляет сервис, который связывает запуск сервиса <see cref="ISendQueueService"/>
///   с хостингом <see cref="IHost"/>
/// </summary>
public class HostedSendService : IHostedService
{
    private readonly ISendQueueService _sendQueueService;
    private CancellationTokenSource? _stoppingCts;
    private Task? _sendTask;

    /// <summary>
    ///   Инициализирует экземпляр класса <see cref="HostedSendService"/>
    /// </summary>
    /// <param name="sendQueueService"> Сервис очереди для отправки сообщений </param>
    /// <exception cref="ArgumentNullException"> <see cref="ArgumentNullException"/> </exception>
    public HostedSendService(ISendQueueService sendQueueService)
    {
        // Fails at construction, so a missing registration shows up before the host starts.
        _sendQueueService = sendQueueService ?? throw new ArgumentNullException(nameof(sendQueueService));
    }

    /// <inheritdoc />
    public Task StartAsync(CancellationToken cancellationToken)
    {
        // The queue runs on the thread pool and its task is not awaited, so host startup does not wait
        // for queue processing (its loop blocks while the queue is empty). Errors from that task do not
        // reach the host here. Its token is cancelled by StopAsync.
        _stoppingCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        _sendTask = Task.Run(() => _sendQueueService.StartAsync(_stoppingCts.Token));
        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public Task StopAsync(CancellationToken cancellationToken)
    {
        // The queue loop is told to stop and awaited until it ends, or until the host stops waiting.
        _stoppingCts?.Cancel();
        return _sendTask == null ? Task.CompletedTask : Task.WhenAny(_sendTask, Task.Delay(Timeout.Infinite, cancellationToken));
    }
}
