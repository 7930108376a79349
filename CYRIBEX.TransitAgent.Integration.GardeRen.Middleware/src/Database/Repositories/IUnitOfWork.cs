/*
 * Groups one repository per entity behind a single disposable unit, on top of IConfigUnitOfWork.
 * Users get a specialised repository, and every other entity gets a generic one.
 */
using CYRIBEX.TransitAgent.Adapter.Database;
using CYRIBEX.TransitAgent.Adapter.Database.Repositories.Generic;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Repositories.User;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Repositories
{
    public interface IUnitOfWork : IConfigUnitOfWork, IDisposable
    {
        /// <summary>
        /// This is the only repository here with its own interface, which adds hash lookup, cache
        /// refresh and bulk removal by hash.
        /// </summary>
        IUserRepository UserRepository { get; }
        IGenericRepository<RequestEventEntity> RequestEventRepository { get; }
        IGenericRepository<RequestMessageEntity> RequestMessageRepository { get; }
        IGenericRepository<ResponseMessageEntity> ResponseMessageRepository { get; }
        IGenericRepository<RequestMessageStatusHistoryEventEntity> RequestMessageStatusRepository { get; }
        IGenericRepository<StatusRequestEntity> StatusRequestRepository { get; }
        IGenericRepository<OrganizationCredentialsEntity> OrganizationCredentialsRepository { get; }
        IGenericRepository<RequestMessageSignEntity> RequestMessageSignRepository { get; }
    }
}
