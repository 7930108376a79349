/*
 * Generic EF Core repository over one entity set of a context. Reads build an IQueryable from an
 * optional filter, includes, ordering and limit, then run it asynchronously. Writes only register
 * entities with the context's change tracker; nothing here calls SaveChanges, so added, updated,
 * attached or removed entities reach the database only when the owning context is saved elsewhere.
 * Both GetEntitiesAsync overloads share GetQueryEntities, and the second adds a Select with the
 * mapper so the projection runs inside the query.
 */
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;

namespace CYRIBEX.TransitAgent.Adapter.Database.Repositories.Generic
{
    public class GenericRepository<TDataContext, TEntity> : IGenericRepository<TEntity>
        where TDataContext : DbContext
        where TEntity : class
    {
        /// <summary>
        /// Taken from the context once in the constructor; every query and write goes through it.
        /// </summary>
        protected readonly DbSet<TEntity> _dbSet;

        public GenericRepository(TDataContext context)
        {
            _dbSet = context.Set<TEntity>();
        }

        public virtual async Task<IEnumerable<TEntity>> GetEntitiesAsync(
            Expression<Func<TEntity, bool>> predicate = null,
            Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null,
            int? limit = null,
            string[] includeProperties = null,
            bool asNoTracking = false,
            CancellationToken cancellationToken = default)
        {
            return await GetQueryEntities(predicate, orderBy, limit, includeProperties, asNoTracking).ToListAsync(cancellationToken);
        }

        public virtual async Task<IEnumerable<TResult>> GetEntitiesAsync<TResult>(
            Expression<Func<TEntity, TResult>> mapper,
            Expression<Func<TEntity, bool>> predicate = null,
            Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null,
            int? limit = null,
            string[] includeProperties = null,
            bool asNoTracking = false,
            CancellationToken cancellationToken = default)
        {
            return await GetQueryEntities(predicate, orderBy, limit, includeProperties, asNoTracking).Select(mapper).ToListAsync(cancellationToken);
        }

        /// <summary>
        /// Builds its own query with includes but has no no-tracking option, so results are always
        /// tracked. SingleOrDefaultAsync returns null when nothing matches and throws when more
        /// than one row matches.
        /// </summary>
        public virtual async Task<TEntity> GetEntityAsync(
            Expression<Func<TEntity, bool>> predicate,
            string[] includeProperties = null,
            CancellationToken cancellationToken = default)
        {
            IQueryable<TEntity> query = _dbSet;
            if (includeProperties != null)
            {
                foreach (var includeProperty in includeProperties)
                {
                    query = query.Include(includeProperty);
                }
            }

            return await query.SingleOrDefaultAsync(predicate, cancellationToken);
        }

        public virtual async Task AddAsync(TEntity entity, CancellationToken cancellationToken = default)
        {
            await _dbSet.AddAsync(entity, cancellationToken);
        }

        public async Task AddRangeAsync(IEnumerable<TEntity> entities, CancellationToken cancellationToken = default)
        {
            await _dbSet.AddRangeAsync(entities, cancellationToken);
        }

        public void Update(TEntity entity)
        {
            _dbSet.Update(entity);
        }

        public void UpdateRange(IEnumerable<TEntity> entities)
        {
            _dbSet.UpdateRange(entities);
        }

        public void Attach(TEntity entity)
        {
            _dbSet.Attach(entity);
        }

        public void RemoveRange(params TEntity[] entities)
        {
            _dbSet.RemoveRange(entities);
        }

        /// <summary>
        /// Steps run in a fixed order: no-tracking, filter, includes, ordering, then Take. Because
        /// Take comes after orderBy, a limit of 10 with an ordering returns the first ten rows of
        /// that order; without orderBy, the rows taken are whichever the database returns.
        /// </summary>
        private IQueryable<TEntity> GetQueryEntities(
            Expression<Func<TEntity, bool>> filter = null,
            Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null,
            int? limit = null,
            string[] includeProperties = null,
            bool asNoTracking = false)
        {
            IQueryable<TEntity> query = _dbSet;
            if (asNoTracking)
                query = query.AsNoTracking();

            if (filter != null)
                query = query.Where(filter);

            if (includeProperties != null)
            {
                // Each include is a navigation path string, with dots for nested navigations; an
                // unknown name fails when the query runs.
                foreach (var includeProperty in includeProperties)
                {
                    query = query.Include(includeProperty);
                }
            }

            if (orderBy != null)
                query = orderBy(query);

            if (limit.HasValue)
                return query.Take(limit.Value);

            return query;
        }
    }
}
