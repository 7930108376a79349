/*
 * Lists the calls the gateway makes to an adapter's configuration service: reading and writing its
 * settings, pinging and restarting it, and fetching its log and metrics.
 */
namespace CYRIBEX.TransitAgent.Gateway.Services.Grpc.Client;

/// <summary>
/// Клиент сервиса настройки адаптеров (порт конфигурации адаптера).
/// </summary>
public interface IGrpcConfigClient
{
    Task<AdapterConfigResponse> GetAdapterConfigAsync(AdapterConfigRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Setting the configuration and restarting return a bare Task, so completion is the only
    /// result the caller gets.
    /// </summary>
    Task SetAdapterConfigAsync(ConfigRequest request, CancellationToken cancellationToken = default);

    Task<PingResponse> PingAdapterAsync(PingAdapterRequest request, CancellationToken cancellationToken = default);

    Task RestartAdapterAsync(RestartAdapterRequest request, CancellationToken cancellationToken = default);

    Task<LogResponse> GetAdapterLogAsync(LogRequest request, CancellationToken cancellationToken = default);

    Task<AdapterMetricsResponse> GetAdapterMetricsAsync(AdapterMetricsRequest request, CancellationToken cancellationToken = default);
}
