/*
 * Adds a repository of credential entities to the configuration unit of work, where TEntity is any
 * class carrying a client id, a secret and a description.
 */
using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using CYRIBEX.TransitAgent.Adapter.Database.Repositories.Generic;

namespace CYRIBEX.TransitAgent.Adapter.Database
{
    public interface IOrganizationCredentialsUnitOfWork<TEntity> : IConfigUnitOfWork
        where TEntity : class, IOrganizationCredentialsEntity
    {
        /// <summary>
        /// Клиенты авторизации.
        /// </summary>
        IGenericRepository<TEntity> OrganizationCredentialsRepository { get; }
    }
}
