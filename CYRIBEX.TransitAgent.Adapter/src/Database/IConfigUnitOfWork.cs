/*
 * Database access for configuration: a generic repository over config rows, SaveAsync to commit
 * pending changes, and MigrateAsync to bring the schema up to date. Because it is IDisposable,
 * callers must dispose it after use.
 */
using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using CYRIBEX.TransitAgent.Adapter.Database.Repositories.Generic;
using System;

namespace CYRIBEX.TransitAgent.Adapter.Database
{
    public interface IConfigUnitOfWork : IDisposable
    {
        /// <summary>
        /// Настройки.
        /// </summary>
        IGenericRepository<ConfigPropertyEntity> ConfigRepository { get; }
        
        /// <summary>
        /// Сохранить изменения.
        /// </summary>
        Task SaveAsync(CancellationToken cancellationToken = default);
        
        /// <summary>
        /// Актуализировать базу.
        /// </summary>
        /// <returns></returns>
        Task MigrateAsync(CancellationToken cancellationToken = default);
    }
}
