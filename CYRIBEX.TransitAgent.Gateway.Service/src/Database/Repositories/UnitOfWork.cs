/*
 * Groups the gateway repositories around one GatewayDbContext: every repository stages its changes
 * on that context, and SaveAsync writes them all in one SaveChanges. The same object serves as the
 * config unit of work that Program creates from the connection string.
 */
using Microsoft.EntityFrameworkCore;
using CYRIBEX.TransitAgent.Adapter.Database;
using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using CYRIBEX.TransitAgent.Adapter.Database.Repositories.Generic;
using CYRIBEX.TransitAgent.Gateway.Database.Entities;

namespace CYRIBEX.TransitAgent.Gateway.Database.Repositories;

/// <inheritdoc cref="IUnitOfWork"/>
public class UnitOfWork : CommandsUnitOfWork<GatewayDbContext>, IUnitOfWork, IConfigUnitOfWork
{
    public UnitOfWork(string? connectionString)
    {
        // The single context is assigned to the inherited _context before the repositories are
        // created from it, so all four share it.
        _context = new GatewayDbContext(connectionString);
        RouteRepository = new GatewayRepository<RouteEntity>(_context);
        InboxMessageRepository = new GatewayRepository<InboxMessageEntity>(_context);
        OutboxMessageRepository = new GatewayRepository<OutboxMessageEntity>(_context);
        ConfigRepository = new GenericRepository<GatewayDbContext, ConfigPropertyEntity>(_context);
    }

    public IGatewayRepository<RouteEntity> RouteRepository { get; }

    public IGatewayRepository<InboxMessageEntity> InboxMessageRepository { get; }

    public IGatewayRepository<OutboxMessageEntity> OutboxMessageRepository { get; }

    public IGenericRepository<ConfigPropertyEntity> ConfigRepository { get; }

    public Task SaveAsync(CancellationToken cancellationToken = default) => _context.SaveChangesAsync(cancellationToken);

    /// <summary>
    /// Applies any pending migrations, such as Initial, and records them in the history table
    /// inside the gateway schema.
    /// </summary>
    public Task MigrateAsync(CancellationToken cancellationToken = default) => _context.Database.MigrateAsync(cancellationToken);

    /// <summary>
    /// Размер очереди: исходящие сообщения, ещё не отправленные адаптерам.
    /// </summary>
    public override Task<int> GetMessagesQueueSizeAsync(CancellationToken cancellationToken = default) =>
        _context.OutboxMessages.CountAsync(cancellationToken);

    /// <summary>
    /// Disposing the shared context leaves all four repositories unusable.
    /// </summary>
    public void Dispose() => _context.Dispose();
}
