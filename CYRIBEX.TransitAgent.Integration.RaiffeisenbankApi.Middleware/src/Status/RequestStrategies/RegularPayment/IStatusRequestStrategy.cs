using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Status.RequestStrategies.RegularPayment;

/// <summary>
/// Asks the bank for the status of a payment message, updates the status request and puts the answer in the
/// request message's Response. Among the strategies of a MessageType, the one of the highest Priority whose
/// Expression holds for (number of status requests made, whether the status is final) is used.
/// </summary>
public interface IStatusRequestStrategy
{
    int Priority { get; }

    Func<int, bool, bool> Expression { get; }

    RaiffeisenMessageType MessageType { get; }

    Task ExecuteAsync(StatusRequestEntity statusRequest, RequestMessageEntity requestEntity,
        CancellationToken cancellationToken = default);
}
