using CYRIBEX.TransitAgent.Gateway.Database.Entities;

namespace CYRIBEX.TransitAgent.Gateway.Services.Channels;

/// <summary>
/// Фабрика каналов.
/// </summary>
public interface IChannelFactory
{
    /// <summary>
    /// Создать канал для маршрута.
    /// </summary>
    IChannel Create(RouteEntity route);
}
