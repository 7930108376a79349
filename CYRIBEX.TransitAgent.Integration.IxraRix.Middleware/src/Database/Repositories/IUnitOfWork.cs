/*
 * Gathers everything the adapter needs from storage. Credentials and request messages come through
 * the shared unit-of-work interfaces, and users, request events and status requests through their
 * own repositories. UnitOfWork implements it over one DataContext.
 */
using CYRIBEX.TransitAgent.Adapter.Database;
using CYRIBEX.TransitAgent.Adapter.Database.Repositories.Generic;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Repositories.User;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Repositories;

public interface IUnitOfWork : IOrganizationCredentialsUnitOfWork<OrganizationCredentialsEntity>,
    IRequestMessageUnitOfWork<RequestMessageEntity>
{
    IUserRepository UserRepository { get; }
    IGenericRepository<RequestEventEntity> RequestEventRepository { get; }
    IGenericRepository<StatusRequestEntity> StatusRequestRepository { get; }
}
