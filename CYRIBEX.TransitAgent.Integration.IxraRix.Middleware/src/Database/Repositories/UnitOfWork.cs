/*
 * Implements IUnitOfWork over a single DataContext: every repository built in the constructor
 * shares that context, so their tracked changes belong to one unit. It also supplies the queue
 * size the base class asks for, counting only rows in ReceivedOnAdapter; the count runs in the
 * database and can use the status index.
 */
using CYRIBEX.TransitAgent.Adapter.Database;
using CYRIBEX.TransitAgent.Adapter.Database.Repositories.Generic;
using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Repositories.User;
using Microsoft.EntityFrameworkCore;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Repositories;

public class UnitOfWork : ConfigUnitOfWorkBase<DataContext>, IUnitOfWork
{
    /// <summary>
    /// All repositories are created here once and never replaced, so the getters return the same
    /// instances for the life of this object.
    /// </summary>
    public UnitOfWork(DataContext context) : base(context)
    {
        UserRepository = new UserRepository(context);
        OrganizationCredentialsRepository = new GenericRepository<DataContext, OrganizationCredentialsEntity>(context);
        RequestMessageRepository = new GenericRepository<DataContext, RequestMessageEntity>(context);
        RequestEventRepository = new GenericRepository<DataContext, RequestEventEntity>(context);
        StatusRequestRepository = new GenericRepository<DataContext, StatusRequestEntity>(context);
    }

    public IUserRepository UserRepository { get; }
    public IGenericRepository<OrganizationCredentialsEntity> OrganizationCredentialsRepository { get; }
    public IGenericRepository<RequestMessageEntity> RequestMessageRepository { get; }
    public IGenericRepository<RequestEventEntity> RequestEventRepository { get; }
    public IGenericRepository<StatusRequestEntity> StatusRequestRepository { get; }

    /// <summary>
    /// Requests delivered by the gateway and not yet handed to the bank.
    /// </summary>
    public override Task<int> GetMessagesQueueSizeAsync(CancellationToken cancellationToken = default) =>
        _context.RequestMessages.CountAsync(m => m.Status == MessageStatus.ReceivedOnAdapter, cancellationToken);
}
