using CYRIBEX.TransitAgent.Adapter.Database.Repositories.Generic;

namespace CYRIBEX.TransitAgent.Adapter.Database
{
    /// <summary>
    /// Unit of work that holds the adapter's stored requests, as the message service takes them.
    /// </summary>
    public interface IRequestMessageUnitOfWork<TRequestMessage> : IConfigUnitOfWork
        where TRequestMessage : class
    {
        IGenericRepository<TRequestMessage> RequestMessageRepository { get; }
    }
}
