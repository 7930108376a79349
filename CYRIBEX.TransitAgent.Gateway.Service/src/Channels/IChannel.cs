using Microsoft.Extensions.DependencyInjection;
using CYRIBEX.TransitAgent.Gateway.Database.Entities;
using CYRIBEX.TransitAgent.Gateway.Model;
using CYRIBEX.TransitAgent.Gateway.Services.Grpc.Request;

namespace CYRIBEX.TransitAgent.Gateway.Services.Channels;

/// <summary>
/// Канал обмена с одним адаптером по его маршруту.
/// </summary>
public interface IChannel : IDisposable
{
    RouteEntity Route { get; }

    int AdapterId { get; }

    /// <summary>
    /// Адрес обмена сообщениями (порт gRPC адаптера).
    /// </summary>
    string ExchangeAddress { get; }

    /// <summary>
    /// Адрес настройки (порт конфигурации адаптера).
    /// </summary>
    string ConfigAddress { get; }

    /// <summary>
    /// Отправить сообщение адаптеру.
    /// </summary>
    Task SendAsync(IServiceScope scope, IExchangeMessage message, CancellationToken cancellationToken = default);

    /// <summary>
    /// Переслать запрос адаптеру.
    /// </summary>
    Task<AdapterResponse> SendRequestAsync(AdapterRequest request, CancellationToken cancellationToken = default);
}
