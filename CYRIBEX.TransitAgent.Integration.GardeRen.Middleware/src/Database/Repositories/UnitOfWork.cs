/*
 * Gives the adapter one unit of work over a DataContext, with a repository for each table, all
 * built on that same context so the entities they track share one change tracker. Users get their
 * own repository, which keeps a process-wide hash cache, and every other table uses the generic
 * repository. It also reports the outgoing queue size that the base class asks for.
 */
using CYRIBEX.TransitAgent.Adapter.Database;
using CYRIBEX.TransitAgent.Adapter.Database.Repositories.Generic;
using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Repositories.User;
using Microsoft.EntityFrameworkCore;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Repositories
{
    public class UnitOfWork : ConfigUnitOfWorkBase<DataContext>, IUnitOfWork,
        IOrganizationCredentialsUnitOfWork<OrganizationCredentialsEntity>, IRequestMessageUnitOfWork<RequestMessageEntity>
    {
        public UnitOfWork(DataContext context) : base(context)
        {
            // UserRepository is created for each unit of work, but its hash cache is static, so
            // every instance sees the same cache.
            UserRepository = new UserRepository(context);
            RequestEventRepository = new GenericRepository<DataContext, RequestEventEntity>(context);
            RequestMessageRepository = new GenericRepository<DataContext, RequestMessageEntity>(context);
            ResponseMessageRepository = new GenericRepository<DataContext, ResponseMessageEntity>(context);
            RequestMessageStatusRepository = new GenericRepository<DataContext, RequestMessageStatusHistoryEventEntity>(context);
            StatusRequestRepository = new GenericRepository<DataContext, StatusRequestEntity>(context);
            OrganizationCredentialsRepository = new GenericRepository<DataContext, OrganizationCredentialsEntity>(context);
            RequestMessageSignRepository = new GenericRepository<DataContext, RequestMessageSignEntity>(context);
        }

        public IUserRepository UserRepository { get; }
        public IGenericRepository<RequestEventEntity> RequestEventRepository { get; }
        public IGenericRepository<RequestMessageEntity> RequestMessageRepository { get; }
        public IGenericRepository<ResponseMessageEntity> ResponseMessageRepository { get; }
        public IGenericRepository<RequestMessageStatusHistoryEventEntity> RequestMessageStatusRepository { get; }
        public IGenericRepository<StatusRequestEntity> StatusRequestRepository { get; }
        public IGenericRepository<OrganizationCredentialsEntity> OrganizationCredentialsRepository { get; }
        public IGenericRepository<RequestMessageSignEntity> RequestMessageSignRepository { get; }

        /// <summary>
        /// Counts messages still in ReceivedOnAdapter or WaitingSend, so a message leaves the queue
        /// once any other status is set; with one row in each of ReceivedOnAdapter, WaitingSend and
        /// Success, the result is 2. The count runs in the database and is helped by the Status
        /// index.
        /// </summary>
        public override Task<int> GetMessagesQueueSizeAsync(CancellationToken cancellationToken = default)
            => _context.RequestMessages.CountAsync(
                r => r.Status == MessageStatus.ReceivedOnAdapter || r.Status == MessageStatus.WaitingSend, cancellationToken);
    }
}
