/*
 * Runs raw SQL and reports the message queue size; both return an integer asynchronously and
 * accept cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CYRIBEX.TransitAgent.Adapter.Database
{
    public interface ICommandsUnitOfWork
    {
        Task<int> ExecuteSqlAsync(string sql, CancellationToken cancellationToken = default);
        Task<int> GetMessagesQueueSizeAsync(CancellationToken cancellationToken = default);
    }
}
