using CYRIBEX.TransitAgent.Adapter.Database;
using CYRIBEX.TransitAgent.Adapter.Database.Repositories.Generic;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Repositories;

public interface IUnitOfWork : IRequestMessageUnitOfWork<RequestMessageEntity>,
    IOrganizationCredentialsUnitOfWork<OrganizationCredentialsEntity>, ICommandsUnitOfWork
{
    IGenericRepository<UserEntity> UserRepository { get; }

    IGenericRepository<StatusRequestEntity> StatusRequestRepository { get; }

    IGenericRepository<RequestEventEntity> RequestEventRepository { get; }
}
