/*
 * Synchronous repository contract for one entity class. It covers creating, finding, querying,
 * removing and updating entities, with SaveChanges as a separate call after those changes.
 */
using System.Linq.Expressions;

namespace CYRIBEX.TransitAgent.Common.Interfaces
{
    public interface IRepository<TEntity>
        where TEntity : class
    {
        void Create(TEntity entity);
        void Create(IEnumerable<TEntity> entities);
        TEntity? FindById<TId>(TId id);
        IEnumerable<TEntity> Find(Func<TEntity, bool> predicate);
        IEnumerable<TEntity> Get();

        /// <summary>
        /// Filter and orderBy each take and return an IQueryable, so callers can compose query
        /// steps. Because every parameter has a default, a call to Get() with no arguments resolves
        /// to the parameterless overload above.
        /// </summary>
        IEnumerable<TEntity> Get(
            Func<IQueryable<TEntity>, IQueryable<TEntity>>? filter = default,
            Func<IQueryable<TEntity>, IQueryable<TEntity>>? orderBy = default,
            int? limit = default,
            int? offset = default,
            string[]? includeProperties = default,
            bool asNoTracking = false);

        void Remove(TEntity entity);
        void Remove(IEnumerable<TEntity> entities);

        void Update(TEntity entity);
        void UpdateRange(IEnumerable<TEntity> entities);
        void SaveChanges();
    }
}
