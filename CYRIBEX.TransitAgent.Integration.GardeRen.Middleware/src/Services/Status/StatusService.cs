using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Status
{
    public class StatusService : IStatusService
    {
        private readonly IUnitOfWork _unitOfWork;

        public StatusService(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork ?? throw new ArgumentNullException(nameof(unitOfWork));
        }

        public async Task CreateStatusRequestAsync(
            int userId,
            RequestMessageEntity requestMessage,
            string? apiId = null,
            BankStatus currentBankStatus = BankStatus.RECEIVED,
            CancellationToken cancellationToken = default)
        {
            // The first status request is due at once; the poller spaces out the next ones.
            var now = DateTime.Now;
            await _unitOfWork.StatusRequestRepository.AddAsync(new StatusRequestEntity
            {
                UserId = userId,
                ExternalId = requestMessage.DocumentNumber!,
                MessageType = requestMessage.MessageType,
                ApiId = apiId,
                Status = currentBankStatus,
                CreateDateTime = now,
                NextRequestDateTime = now,
                Count = 0
            }, cancellationToken);
        }

        public Task UpdateRequestStatusAsync(
            RequestMessageEntity requestEntity,
            MessageStatus status,
            string? description = null,
            DateTime? dateTime = null,
            CancellationToken cancellationToken = default)
        {
            requestEntity.Status = status;
            requestEntity.StatusHistory.Add(new RequestMessageStatusHistoryEventEntity
            {
                Status = status,
                DateTime = dateTime ?? DateTime.Now,
                Description = description
            });
            return Task.CompletedTask;
        }

        public async Task UpdateRequestToReceivedStatusAsync(
            IEnumerable<long> requestIds,
            CancellationToken cancellationToken = default)
        {
            var ids = requestIds.ToArray();
            if (ids.Length == 0)
                return;

            var requests = await _unitOfWork.RequestMessageRepository.GetEntitiesAsync(
                predicate: r => ids.Contains(r.Id), cancellationToken: cancellationToken);
            foreach (var request in requests)
                await UpdateRequestStatusAsync(request, MessageStatus.ReceivedOnAdapter, cancellationToken: cancellationToken);
        }
    }
}
