/*
 * Declares status bookkeeping for request messages. It covers creating a status-request record,
 * updating a request's MessageStatus, and moving a batch of requests to received. The record
 * starts at BankStatus.RECEIVED unless the caller passes another current status.
 */
using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Status
{
    public interface IStatusService
    {
        /// <summary>
        /// Создать запись для запроса статуса.
        /// </summary>
        /// <param name="userId">Идентификатор пользователя.</param>
        /// <param name="requestMessage">Сообщение запроса.</param>
        /// <param name="apiId">Идентификатор в системе API (опционально).</param>
        /// <param name="cancellationToken">Токен отмены выполнения задачи.</param>
        Task CreateStatusRequestAsync(
            int userId,
            RequestMessageEntity requestMessage,
            string? apiId = null,
            BankStatus currentBankStatus = BankStatus.RECEIVED,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes the adapter's MessageStatus, not BankStatus. The description and dateTime may both
        /// be left null.
        /// </summary>
        Task UpdateRequestStatusAsync(
            RequestMessageEntity requestEntity,
            MessageStatus status,
            string? description = null,
            DateTime? dateTime = null,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Identifies requests by long ids instead of entities, so a whole batch is updated in one
        /// call.
        /// </summary>
        Task UpdateRequestToReceivedStatusAsync(
            IEnumerable<long> requestIds,
            CancellationToken cancellationToken = default);
    }
}
