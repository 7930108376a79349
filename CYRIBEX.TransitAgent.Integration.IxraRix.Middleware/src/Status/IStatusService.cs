using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Status;

public interface IStatusService
{
    /// <summary>
    /// Records that the status of the pack the bank accepted under apiId is to be asked for; saved with the request.
    /// </summary>
    Task CreateStatusRequestAsync(int userId, string apiId, RequestMessageEntity requestMessage, BankStatus status,
        CancellationToken cancellationToken = default);
}
