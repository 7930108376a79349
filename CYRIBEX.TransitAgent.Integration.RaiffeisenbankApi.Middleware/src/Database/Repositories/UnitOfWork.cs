using CYRIBEX.TransitAgent.Adapter.Database;
using CYRIBEX.TransitAgent.Adapter.Database.Repositories.Generic;
using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;
using Microsoft.EntityFrameworkCore;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Repositories;

public class UnitOfWork : ConfigUnitOfWorkBase<DataContext>, IUnitOfWork
{
    public UnitOfWork(DataContext context) : base(context)
    {
        RequestMessageRepository = new GenericRepository<DataContext, RequestMessageEntity>(context);
        OrganizationCredentialsRepository = new GenericRepository<DataContext, OrganizationCredentialsEntity>(context);
        UserRepository = new GenericRepository<DataContext, UserEntity>(context);
        StatusRequestRepository = new GenericRepository<DataContext, StatusRequestEntity>(context);
        RequestEventRepository = new GenericRepository<DataContext, RequestEventEntity>(context);
    }

    public IGenericRepository<RequestMessageEntity> RequestMessageRepository { get; }
    public IGenericRepository<OrganizationCredentialsEntity> OrganizationCredentialsRepository { get; }
    public IGenericRepository<UserEntity> UserRepository { get; }
    public IGenericRepository<StatusRequestEntity> StatusRequestRepository { get; }
    public IGenericRepository<RequestEventEntity> RequestEventRepository { get; }

    /// <summary>
    /// Messages received from the gateway and not yet processed.
    /// </summary>
    public override Task<int> GetMessagesQueueSizeAsync(CancellationToken cancellationToken = default) =>
        _context.RequestMessages.CountAsync(r => r.Status == MessageStatus.ReceivedOnAdapter, cancellationToken);
}
