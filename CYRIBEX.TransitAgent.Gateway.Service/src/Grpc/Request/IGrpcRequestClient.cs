namespace CYRIBEX.TransitAgent.Gateway.Services.Grpc.Request;

/// <summary>
/// Клиент запросов к адаптеру (порт gRPC адаптера).
/// </summary>
public interface IGrpcRequestClient
{
    /// <summary>
    /// Переслать запрос адаптеру.
    /// </summary>
    Task<AdapterResponse> SendRequestAsync(string address, AdapterRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Получить данные мониторинга адаптера.
    /// </summary>
    Task<MonitoringResponse> GetAdapterMonitoringInfoAsync(string address, CancellationToken cancellationToken = default);
}
