using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using CYRIBEX.TransitAgent.Adapter.Database.Repositories.Generic;
using Microsoft.EntityFrameworkCore;

namespace CYRIBEX.TransitAgent.Adapter.Database
{
    /// <summary>
    /// Unit of work over one context with the settings repository, saving, migrating and the raw SQL commands; an
    /// adapter's unit of work derives from it and adds its repositories.
    /// </summary>
    public abstract class ConfigUnitOfWorkBase<TDataContext> : CommandsUnitOfWork<TDataContext>, IConfigUnitOfWork
        where TDataContext : DbContext
    {
        protected ConfigUnitOfWorkBase(TDataContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
            ConfigRepository = new GenericRepository<TDataContext, ConfigPropertyEntity>(context);
        }

        public IGenericRepository<ConfigPropertyEntity> ConfigRepository { get; }

        public Task SaveAsync(CancellationToken cancellationToken = default) => _context.SaveChangesAsync(cancellationToken);

        public Task MigrateAsync(CancellationToken cancellationToken = default) => _context.Database.MigrateAsync(cancellationToken);

        public void Dispose()
        {
            _context.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
