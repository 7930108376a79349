/*
 * Type tells which message type an implementation handles. ExecuteAsync checks a stored status
 * request for its message on behalf of a user and returns a BankStatus.
 */
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message.Status.Processors
{
    public interface IStatusRequestProcessor
    {
        BrasaTroMessageType Type { get; }

        Task<BankStatus> ExecuteAsync(
            StatusRequestEntity statusRequest,
            RequestMessageEntity requestEntity,
            int userId,
            CancellationToken cancellationToken = default);
    }
}
