/*
 * Adapts the generic repository to the IGatewayRepository contract over GatewayDbContext, renaming
 * and merging parameters along the way.
 */
using System.Linq.Expressions;
using CYRIBEX.TransitAgent.Adapter.Database.Repositories.Generic;

namespace CYRIBEX.TransitAgent.Gateway.Database.Repositories;

/// <inheritdoc cref="IGatewayRepository{TEntity}"/>
public class GatewayRepository<TEntity> : GenericRepository<GatewayDbContext, TEntity>, IGatewayRepository<TEntity>
    where TEntity : class
{
    public GatewayRepository(GatewayDbContext context) : base(context)
    {
    }

    async Task<TEntity?> IGatewayRepository<TEntity>.GetEntityAsync(Expression<Func<TEntity, bool>> filter,
        CancellationToken cancellationToken)
    {
        // The unqualified call binds to the inherited GenericRepository method rather than back to
        // this explicit implementation, which cannot be called by its simple name.
        return await GetEntityAsync(filter, cancellationToken: cancellationToken);
    }

    Task<IEnumerable<TEntity>> IGatewayRepository<TEntity>.GetEntitiesAsync(Expression<Func<TEntity, bool>>? filter,
        int? take, bool noTracking, bool asNoTracking, CancellationToken cancellationToken)
    {
        // take becomes the row limit, and tracking is off when either flag is set; for example,
        // noTracking false with asNoTracking true still reads untracked.
        return GetEntitiesAsync(predicate: filter, limit: take, asNoTracking: noTracking || asNoTracking,
            cancellationToken: cancellationToken);
    }
}
