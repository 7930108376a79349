/*
 * Declares the generic data access contract used by the units of work. Queries take an optional
 * filter, ordering, row limit, navigation paths to include and a no-tracking flag. A projecting
 * variant returns mapped rows, and a lookup returns a single entity. The add, update, attach and
 * remove methods stage changes only.
 */
using System.Linq.Expressions;

namespace CYRIBEX.TransitAgent.Adapter.Database.Repositories.Generic
{
    /// <summary>
    /// Repository over one entity set; changes are staged until the unit of work saves them.
    /// </summary>
    public interface IGenericRepository<TEntity> where TEntity : class
    {
        Task<IEnumerable<TEntity>> GetEntitiesAsync(
            Expression<Func<TEntity, bool>>? predicate = null,
            Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>>? orderBy = null,
            int? limit = null,
            string[]? includeProperties = null,
            bool asNoTracking = false,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Projecting variant: mapper gives the shape of each row, and the other parameters work as
        /// in the entity query.
        /// </summary>
        Task<IEnumerable<TResult>> GetEntitiesAsync<TResult>(
            Expression<Func<TEntity, TResult>> mapper,
            Expression<Func<TEntity, bool>>? predicate = null,
            Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>>? orderBy = null,
            int? limit = null,
            string[]? includeProperties = null,
            bool asNoTracking = false,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// The result is nullable, so callers must handle a lookup that finds nothing.
        /// </summary>
        Task<TEntity?> GetEntityAsync(
            Expression<Func<TEntity, bool>> predicate,
            string[]? includeProperties = null,
            CancellationToken cancellationToken = default);

        Task AddAsync(TEntity entity, CancellationToken cancellationToken = default);
        Task AddRangeAsync(IEnumerable<TEntity> entities, CancellationToken cancellationToken = default);
        void Update(TEntity entity);
        void UpdateRange(IEnumerable<TEntity> entities);
        void Attach(TEntity entity);
        void RemoveRange(params TEntity[] entities);
    }
}
