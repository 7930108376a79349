using CYRIBEX.TransitAgent.Gateway.Model;

namespace CYRIBEX.TransitAgent.Gateway.Services.Message;

/// <summary>
/// Хранилище сообщений: входящие для терминала, исходящие для адаптеров.
/// </summary>
public interface IMessageStorageService
{
    /// <summary>
    /// Входящие сообщения, не более limit.
    /// </summary>
    Task<IExchangeMessage[]> GetAsync(int limit, CancellationToken cancellationToken = default);

    /// <summary>
    /// Сохранить исходящее сообщение и поставить его в очередь отправки.
    /// </summary>
    Task AddAsync(IExchangeMessage message, CancellationToken cancellationToken = default);

    /// <summary>
    /// Удалить подтверждённые входящие сообщения адаптера.
    /// </summary>
    Task DeleteAsync(string[] externalIds, int adapterId, CancellationToken cancellationToken = default);
}
