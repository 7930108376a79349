using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Status.Processors.RegularPayment;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Common;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Status.RequestStrategies.RegularPayment
{
    /// <summary>
    /// Represents a full status request strategy.
    /// </summary>
    public class FullStatusRequestStrategy : IStatusRequestStrategy
    {
        private readonly IApiClient _client;
        private readonly IRegularPaymentDocumentStatusProcessor _statusProcessor;
        
        /// <inheritdoc />
        public int Priority => 1;
        
        /// <inheritdoc />
        public Func<int, bool, bool> Expression => (count, isFinal) => count >= 100 || !isFinal;

        /// <inheritdoc />
        public RaiffeisenMessageType MessageType => RaiffeisenMessageType.GetFullPaymentStatusRequest;

        /// <summary>
        /// Initializes a new instance of the <see cref="FullStatusRequestStrategy"/> class.
        /// </summary>
        /// <param name="client">An instance of <see cref="IApiClient"/> to interact with the API.</param>
        /// <param name="statusProcessor">An instance of <see cref="IRegularPaymentDocumentStatusProcessor"/> to process the status request.</param>
        public FullStatusRequestStrategy(
            IApiClient client,
            IRegularPaymentDocumentStatusProcessor statusProcessor)
        {
            _client = client;
            _statusProcessor = statusProcessor;
        }

        /// <inheritdoc />
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        /// <exception cref="UnauthorizedAccessException"></exception>
        /// <exception cref="HttpRequestException"></exception>
        public async Task ExecuteAsync(
            StatusRequestEntity statusRequest,
            RequestMessageEntity requestEntity,
            CancellationToken cancellationToken = default)
        {
            // Fetches the full status report for the whole message, so per-payment statuses arrive
            // in one call.
            var response = await _client.GetWithAccessTokenAsync($"products/cib-rur-payment/iso20022/message/{statusRequest.ExternalId}/status/full", statusRequest.UserId, requestEntity, cancellationToken: cancellationToken);
            var messageStatus = _statusProcessor.ProcessFullPackageStatus(statusRequest.ExternalId, response, out var isGrpSts);

            // The package-level status always replaces the stored one, even when it maps to
            // Default.
            statusRequest.Status = messageStatus.BankStatus;

            // A rejected group status carries no per-payment entries, so the rejection is copied
            // onto every child instead, stored and in the response.
            if (isGrpSts && messageStatus.BankStatus == BankStatus.Rejected)
            {
                // With no child the response keeps no child list.
                if (statusRequest.ChildStatusRequests?.Any() == true)
                {
                    messageStatus.ChildStatuses = statusRequest.ChildStatusRequests?
                        .Select(cs => new CommonStatus
                        {
                            ParentDocumentNumber = cs.ExternalId,
                            CreateDateTime = messageStatus.CreateDateTime,
                            BankStatus = messageStatus.BankStatus
                        })
                        .ToList();
                    foreach (var child in statusRequest.ChildStatusRequests)
                    {
                        child.Status = messageStatus.BankStatus;
                    }
                }
            }
            else if (statusRequest.ChildStatusRequests?.Any() == true)
            {
                // Children without a matching entry in the report keep their previous status.
                foreach (var child in statusRequest.ChildStatusRequests)
                {
                    var childStatus = messageStatus.ChildStatuses.FirstOrDefault(s => s.ParentDocumentNumber == child.ExternalId);
                    if (childStatus != null)
                    {
                        child.Status = childStatus.BankStatus;
                    }
                }
            }

            // The response is stored as a status response even though the request type is the full
            // status request.
            requestEntity.Response = new ResponseMessageEntity
            {
                MessageType = RaiffeisenMessageType.GetPaymentStatusResponse,
                Content = messageStatus.ToBlob()
            };
        }
    }
}
