using System.Linq.Expressions;

namespace CYRIBEX.TransitAgent.Gateway.Database.Repositories;

/// <summary>
/// Репозиторий сущностей шлюза. Changes are only staged; IUnitOfWork.SaveAsync stores them.
/// </summary>
public interface IGatewayRepository<TEntity> where TEntity : class
{
    /// <summary>
    /// Null when nothing matches.
    /// </summary>
    Task<TEntity?> GetEntityAsync(Expression<Func<TEntity, bool>> filter, CancellationToken cancellationToken = default);

    /// <summary>
    /// noTracking and asNoTracking mean the same: the entities are read without change tracking.
    /// </summary>
    Task<IEnumerable<TEntity>> GetEntitiesAsync(
        Expression<Func<TEntity, bool>>? filter = null,
        int? take = null,
        bool noTracking = false,
        bool asNoTracking = false,
        CancellationToken cancellationToken = default);

    Task AddAsync(TEntity entity, CancellationToken cancellationToken = default);

    Task AddRangeAsync(IEnumerable<TEntity> entities, CancellationToken cancellationToken = default);

    void RemoveRange(params TEntity[] entities);
}
