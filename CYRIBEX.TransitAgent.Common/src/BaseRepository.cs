/*
 * Declares an abstract repository for entity type TEntity that implements both the synchronous and
 * asynchronous repository interfaces but adds no behavior of its own. Every member is abstract, so
 * a derived class must supply the storage, the querying and the saving.
 */
using CYRIBEX.TransitAgent.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace CYRIBEX.TransitAgent.Common;

/// <summary>
/// Find takes a compiled Func predicate, which can only run against entities already in memory.
/// FindAsync takes an Expression tree, which a query provider can inspect and translate, and it
/// returns one entity where Find returns a sequence. In the parameterised Get and GetAsync
/// overloads and in CountAsync, filter and orderBy have the same shape, Func&lt;IQueryable,
/// IQueryable&gt;, so each can compose any query step. How limit, offset, includeProperties and
/// asNoTracking take effect is up to the derived class.
/// </summary>
public abstract class BaseRepository<TEntity>
    : IRepository<TEntity>,
        IRepositoryAsync<TEntity>
    where TEntity : class
{
    #region Base

    /// <inheritdoc/>
    public abstract void Create(TEntity entity);

    /// <inheritdoc/>
    public abstract void Create(IEnumerable<TEntity> entities);

    /// <inheritdoc/>
    public abstract Task CreateAsync(TEntity entity, CancellationToken cancellationToken = default);

    /// <inheritdoc/>
    public abstract IEnumerable<TEntity> Find(Func<TEntity, bool> predicate);

    /// <inheritdoc/>
    public abstract TEntity FindById<TId>(TId id);

    /// <inheritdoc/>
    public abstract Task<TEntity> FindAsync(Expression<Func<TEntity, bool>> expression, CancellationToken cancellationToken = default);

    /// <inheritdoc/>
    public abstract Task<TEntity> FindByIdAsync<TId>(TId id, CancellationToken cancellationToken = default);

    /// <inheritdoc/>
    public abstract IEnumerable<TEntity> Get();

    /// <inheritdoc/>
    public abstract IEnumerable<TEntity> Get(
        Func<IQueryable<TEntity>, IQueryable<TEntity>>? filter = null,
        Func<IQueryable<TEntity>, IQueryable<TEntity>>? orderBy = null,
        int? limit = null,
        int? offset = null,
        string[]? includeProperties = null,
        bool asNoTracking = false);

    /// <inheritdoc/>
    public abstract Task<IEnumerable<TEntity>> GetAsync(CancellationToken cancellationToken = default);

    /// <inheritdoc/>
    public abstract Task<IEnumerable<TEntity>> GetAsync(
        Func<IQueryable<TEntity>, IQueryable<TEntity>>? filter = null,
        Func<IQueryable<TEntity>, IQueryable<TEntity>>? orderBy = null,
        int? limit = null,
        int? offset = null,
        string[]? includeProperties = null,
        bool asNoTracking = false,
        CancellationToken cancellationToken = default);

    /// <inheritdoc/>
    public abstract Task<int> CountAsync(
         Func<IQueryable<TEntity>, IQueryable<TEntity>>? filter = null,
         CancellationToken cancellationToken = default);

    /// <inheritdoc/>
    public abstract void Remove(IEnumerable<TEntity> entities);

    /// <inheritdoc/>
    public abstract void Remove(TEntity entity);

    /// <inheritdoc/>
    public abstract void Update(TEntity entity);

    /// <inheritdoc/>
    public abstract void UpdateRange(IEnumerable<TEntity> entities);

    /// <inheritdoc/>
    public abstract void SaveChanges();

    /// <inheritdoc/>
    public abstract Task SaveChangesAsync(CancellationToken cancellationToken = default);
    #endregion
}
