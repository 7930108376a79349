/*
 * Binds one adapter route to a background loop that starts in the constructor and polls the
 * adapter's exchange address for messages. Each round stores the messages as inbox rows and then
 * sends their external ids back as confirmations. The loop goes StartAsync to ExecuteAsync to
 * SaveMessagesAsync, and it resolves its gRPC client and unit-of-work factory from a new DI scope
 * each round. Its lifetime follows a token linked to the configuration service's token, and
 * Dispose cancels that token and waits briefly for the loop. SendAsync and SendRequestAsync send
 * outbound traffic to the same exchange address.
 */
using Microsoft.Extensions.DependencyInjection;
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Interfaces.Configuration;
using CYRIBEX.TransitAgent.Gateway.Database.Entities;
using CYRIBEX.TransitAgent.Gateway.Database.Repositories;
using CYRIBEX.TransitAgent.Gateway.Model;
using CYRIBEX.TransitAgent.Gateway.Services.Grpc.Message;
using CYRIBEX.TransitAgent.Gateway.Services.Grpc.Request;
using ILogger = Serilog.ILogger;
using Log = Serilog.Log;

namespace CYRIBEX.TransitAgent.Gateway.Services.Channels;

public class Channel : IChannel, IDisposable
{
    public RouteEntity Route { get; }

    public int AdapterId => Route.AdapterId;

    public string ExchangeAddress => $"{Route.Address}:{Route.ExchangePort}";

    /// <summary>
    /// Built like ExchangeAddress but with the configuration port; the config client in
    /// GrpcConfigClient uses this address.
    /// </summary>
    public string ConfigAddress => $"{Route.Address}:{Route.ConfigurationPort}";

    /// <summary>
    /// Used when the REQUEST_MESSAGES_LIMIT or REQUEST_MESSAGES_PERIOD_SEC config values are
    /// missing or not integers.
    /// </summary>
    public const int DEFAULT_REQUEST_MESSAGES_LIMIT = 100;
    public const int DEFAULT_REQUEST_MESSAGES_PERIOD_SEC = 10;

    /// <summary>
    /// Milliseconds Dispose waits for the loop to finish after cancelling.
    /// </summary>
    private const int TASK_WAIT_TIMEOUT = 5000;

    private readonly ILogger _log = Log.ForContext<Channel>();

    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly IConfigBase _config;

    /// <summary>
    /// Linked to the configuration service token, so either that token or Dispose stops the loop.
    /// </summary>
    private readonly CancellationTokenSource _cancellationTokenSource;
    /// <summary>
    /// The running polling loop; Dispose disposes it only once it has completed.
    /// </summary>
    private readonly Task _executeTask;

    public Channel(RouteEntity route, IServiceScopeFactory serviceScopeFactory, IConfigurationService configurationService, IConfigBase config)
    {
        ArgumentNullException.ThrowIfNull(configurationService, nameof(configurationService));

        _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
        _config = config ?? throw new ArgumentNullException(nameof(config));

        Route = route ?? throw new ArgumentNullException(nameof(route));

        var token = configurationService.GetToken();
        _cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(token);
        // If the token is already cancelled, Task.Run never starts the loop.
        _executeTask = Task.Run(() => StartAsync(_cancellationTokenSource.Token), _cancellationTokenSource.Token);
    }

    /// <inheritdoc/>
    public async Task SendAsync(IServiceScope scope, IExchangeMessage message, CancellationToken cancellationToken = default)
    {
        // Resolves the client from the caller's scope, so the caller controls the client's
        // lifetime.
        var grpcMessageService = scope.ServiceProvider.GetRequiredService<IGrpcMessageClient>();

        await grpcMessageService.SendMessageAsync(ExchangeAddress, message, cancellationToken);
    }

    /// <inheritdoc/>
    public async Task<AdapterResponse> SendRequestAsync(AdapterRequest request, CancellationToken cancellationToken = default)
    {
        // Unlike SendAsync, this method creates its own scope and disposes it when the request
        // returns.
        using var scope = _serviceScopeFactory.CreateScope();

        var grpcRequestService = scope.ServiceProvider.GetService<IGrpcRequestClient>();

        return await grpcRequestService.SendRequestAsync(ExchangeAddress, request, cancellationToken);
    }

    /// <summary>
    /// Запускает сервис запросов сообщений
    /// </summary>
    private async Task StartAsync(CancellationToken cancellationToken = default)
    {
        // A failing round is logged and retried after the delay, so a single error does not end
        // the loop.
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                await ExecuteAsync(cancellationToken);
            }
            catch (Exception exception)
            {
                _log.Error(exception, "An error occurred during request messages from adapter");
            }
            finally
            {
                // в finally, чтобы отслеживать ошибки и при запрсошенной отмене
                var period = int.TryParse(_config["REQUEST_MESSAGES_PERIOD_SEC"], out var value)
                    ? value : DEFAULT_REQUEST_MESSAGES_PERIOD_SEC; // секунд по умолчанию

                // A config value of "30" waits 30000 ms. The delay sits in finally, so failed or
                // skipped rounds also wait instead of spinning. Once the token is cancelled, the
                // delay throws, and that ends the loop and the task.
                await Task.Delay(period * 1000, cancellationToken);
            }
        }
    }

    /// <summary>
    /// Выполняет запрос сообщений от адаптера
    /// </summary>
    private async Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        // An unconfigured route, or one with no exchange port, makes no call and only waits for
        // the next round.
        if (!(Route.IsConfigured) || string.IsNullOrWhiteSpace(Route.ExchangePort))
        {
            _log.Information("Channel for adapter was not configured, adapter id #{AdapterId}", AdapterId);

            return;
        }

        _log.Information("Starting request messages from adapter, adapter id #{AdapterId}", AdapterId);

        using var scope = _serviceScopeFactory.CreateScope();
        var grpcMessageService = scope.ServiceProvider.GetRequiredService<IGrpcMessageClient>();

        // Read every round, so a config change takes effect on the next poll; the default asks for
        // up to 100 messages.
        var limit = int.TryParse(_config["REQUEST_MESSAGES_LIMIT"], out var value) ? value : DEFAULT_REQUEST_MESSAGES_LIMIT;

        var messages = await grpcMessageService.GetMessagesAsync(ExchangeAddress, AdapterId, limit, cancellationToken);

        _log.Information("{Count} messages received from adapter, adapter id #{AdapterId}", messages.Count(), AdapterId);

        // With no messages there is nothing to store or confirm.
        if (!messages.Any())
        {
            return; // нет сообщений
        }

        // Confirmations are sent only after the save succeeds; if saving throws, the exception
        // skips the confirmation call.
        var confirmations = await SaveMessagesAsync(scope, messages, cancellationToken);

        await grpcMessageService.SendConfirmationsAsync(ExchangeAddress, AdapterId, cancellationToken, confirmations);
    }

    /// <summary>
    /// Сохранить сообщения в базу данных
    /// </summary>
    /// <returns>Идентификаторы внешних сервисов</returns>
    private async Task<string[]> SaveMessagesAsync(IServiceScope scope, IEnumerable<IExchangeMessage> messages, CancellationToken cancellationToken = default)
    {
        var unitOfWorkFactory = scope.ServiceProvider.GetRequiredService<IUnitOfWorkFactory>();

        using var unitOfWork = unitOfWorkFactory.Create();

        // ToArray builds all entities at once for a single AddRangeAsync call.
        var entities = messages.Select(message => new InboxMessageEntity()
        {
            ExternalId = message.ExternalId,
            AdapterId = message.AdapterId,
            Content = message.Content
        }).ToArray();

        await unitOfWork.InboxMessageRepository.AddRangeAsync(entities, cancellationToken);
        await unitOfWork.SaveAsync(cancellationToken);

        // External ids are taken in the order the messages were received.
        var confirmations = messages.Select(message => message.ExternalId).ToArray();

        _log.Information("{Count} messages from adapter has been saved, adapter id #{AdapterId}, external Ids: {externalIds}",
            messages.Count(), AdapterId, string.Join(", ", confirmations));

        return confirmations;
    }

    public void Dispose()
    {
        try
        {
            _cancellationTokenSource.Cancel();
            // The loop may be inside a delay or a gRPC call, so this waits at most 5 seconds. A
            // cancelled task makes Wait throw, and the catch below logs that.
            _executeTask.Wait(TASK_WAIT_TIMEOUT);
        }
        catch (Exception exception)
        {
            _log.Error(exception, "An error occurred during disposing");
        }
        finally
        {
            // Disposing a Task that has not completed throws, so a loop still running leaves the
            // task and the token source undisposed.
            if (_executeTask?.IsCompleted ?? false)
            {
                _executeTask.Dispose();
                _cancellationTokenSource.Dispose();
            }
        }

        GC.SuppressFinalize(this);
    }
}
