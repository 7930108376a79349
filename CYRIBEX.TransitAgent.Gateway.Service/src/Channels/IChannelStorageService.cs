using CYRIBEX.TransitAgent.Gateway.Database.Entities;

namespace CYRIBEX.TransitAgent.Gateway.Services.Channels;

/// <summary>
/// Хранилище каналов адаптеров и их маршрутов.
/// </summary>
public interface IChannelStorageService
{
    /// <summary>
    /// Добавить или обновить маршрут и его канал.
    /// </summary>
    Task AddOrUpdateAsync(RouteEntity route, CancellationToken cancellationToken = default);

    /// <summary>
    /// Маршруты всех каналов.
    /// </summary>
    RouteEntity[] GetRoutes();

    /// <summary>
    /// Канал адаптера; throws when there is none.
    /// </summary>
    IChannel GetChannel(int adapterId);

    /// <summary>
    /// Удалить канал адаптера.
    /// </summary>
    void Remove(int adapterId);

    /// <summary>
    /// Создать каналы по маршрутам из базы данных.
    /// </summary>
    Task InitializeChannelsFromDbAsync(CancellationToken cancellationToken = default);
}
