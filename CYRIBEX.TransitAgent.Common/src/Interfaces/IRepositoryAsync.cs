/*
 * Asynchronous counterpart to IRepository for one entity class: create, find by expression or id,
 * list, count and save. Each method takes an optional cancellation token. It declares no remove or
 * update members, so those changes go through other code.
 */
using System.Linq.Expressions;

namespace CYRIBEX.TransitAgent.Common.Interfaces
{
    public interface IRepositoryAsync<TEntity>
        where TEntity : class
    {
        Task CreateAsync(TEntity entity, CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes an Expression tree rather than a Func, so an implementation can translate the
        /// predicate. The result is nullable.
        /// </summary>
        Task<TEntity?> FindAsync(Expression<Func<TEntity, bool>> expression, CancellationToken cancellationToken = default);

        Task<TEntity?> FindByIdAsync<TId>(TId id, CancellationToken cancellationToken = default);

        Task<IEnumerable<TEntity>> GetAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Filter and orderBy compose over an IQueryable, limit and offset are optional ints, and
        /// asNoTracking defaults to false.
        /// </summary>
        Task<IEnumerable<TEntity>> GetAsync(
            Func<IQueryable<TEntity>, IQueryable<TEntity>>? filter = default,
            Func<IQueryable<TEntity>, IQueryable<TEntity>>? orderBy = default,
            int? limit = default,
            int? offset = default,
            string[]? includeProperties = default,
            bool asNoTracking = false,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes the same IQueryable-to-IQueryable filter shape as GetAsync, so one filter can
        /// serve both a page query and its total count.
        /// </summary>
        Task<int> CountAsync(Func<IQueryable<TEntity>, IQueryable<TEntity>>? filter = default, CancellationToken cancellationToken = default);

        Task SaveChangesAsync(CancellationToken cancellationToken = default);
    }
}
