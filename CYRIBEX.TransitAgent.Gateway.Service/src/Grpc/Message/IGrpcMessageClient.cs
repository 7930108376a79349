using CYRIBEX.TransitAgent.Gateway.Model;

namespace CYRIBEX.TransitAgent.Gateway.Services.Grpc.Message;

/// <summary>
/// Клиент обмена сообщениями с адаптером (порт gRPC адаптера).
/// </summary>
public interface IGrpcMessageClient
{
    /// <summary>
    /// Отправить сообщение адаптеру.
    /// </summary>
    Task SendMessageAsync(string address, IExchangeMessage message, CancellationToken cancellationToken = default);

    /// <summary>
    /// Получить от адаптера не более limit сообщений.
    /// </summary>
    Task<IEnumerable<IExchangeMessage>> GetMessagesAsync(string address, int adapterId, int limit, CancellationToken cancellationToken = default);

    /// <summary>
    /// Подтвердить адаптеру получение сообщений.
    /// </summary>
    Task SendConfirmationsAsync(string address, int adapterId, CancellationToken cancellationToken = default, params string[] externalIds);
}
