using CYRIBEX.TransitAgent.Adapter.Database;
using CYRIBEX.TransitAgent.Gateway.Database.Entities;

namespace CYRIBEX.TransitAgent.Gateway.Database.Repositories;

/// <summary>
/// Единица работы с базой данных шлюза; disposing it ends the session.
/// </summary>
public interface IUnitOfWork : ICommandsUnitOfWork, IDisposable
{
    IGatewayRepository<RouteEntity> RouteRepository { get; }

    IGatewayRepository<InboxMessageEntity> InboxMessageRepository { get; }

    IGatewayRepository<OutboxMessageEntity> OutboxMessageRepository { get; }

    /// <summary>
    /// Сохранить изменения.
    /// </summary>
    Task SaveAsync(CancellationToken cancellationToken = default);
}
