/*
 * Queues a status request for StatusRequestService to poll.
 */
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Status;

public class StatusService : IStatusService
{
    private readonly IUnitOfWork _unitOfWork;

    public StatusService(IUnitOfWork unitOfWork)
    {
        _unitOfWork = unitOfWork ?? throw new ArgumentNullException(nameof(unitOfWork));
    }

    /// <summary>
    /// NextRequestDateTime is set to now, so the first poll happens on the next pass. The given
    /// status is the baseline that a document pack's status must differ from before a reply is
    /// sent. The entity is only added, so it is stored when the caller saves the unit of work.
    /// </summary>
    public async Task CreateStatusRequestAsync(int userId, string apiId, RequestMessageEntity requestMessage,
        BankStatus status, CancellationToken cancellationToken = default)
    {
        var now = DateTime.Now;
        await _unitOfWork.StatusRequestRepository.AddAsync(new StatusRequestEntity
        {
            MessageType = requestMessage.MessageType,
            ExternalId = requestMessage.DocumentNumber!,
            ApiId = apiId,
            Status = status,
            CreateDateTime = now,
            NextRequestDateTime = now,
            RequestMessageId = requestMessage.Id,
            UserId = userId
        }, cancellationToken);
    }
}
