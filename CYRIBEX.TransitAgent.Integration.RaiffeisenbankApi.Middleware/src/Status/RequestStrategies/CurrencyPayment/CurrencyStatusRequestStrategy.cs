/*
 * Polls the bank for the status of a currency transfer message and writes the result back onto the
 * stored request. ExecuteAsync first asks for the group status by message id. When that status is
 * not final and a child payment id exists, it asks for that payment's own status and lets it
 * override the group result. The chosen status is set on the request entity and its first child,
 * and the status object is serialized into the response entity. The strategy has priority 0, and
 * its Expression accepts any input.
 */
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Status.Processors.CurrencyPayment;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Status.RequestStrategies.RegularPayment;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Enums;
using Serilog;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Status.RequestStrategies.CurrencyPayment;

/// <summary>
/// Represents a status request strategy for currency payment.
/// </summary>
public class CurrencyStatusRequestStrategy : IStatusRequestStrategy
{
    private readonly IConfigBase _config;
    private readonly IApiClient _client;
    private readonly ICurrencyPaymentDocumentStatusProcessor _statusProcessor;
    /// <summary>
    /// Statuses after which no per-payment lookup is made; any other status, including Default,
    /// triggers one.
    /// </summary>
    private readonly IReadOnlyCollection<BankStatus> _finalStatuses = new List<BankStatus>
    {
        BankStatus.Accepted,
        BankStatus.Rejected,
        BankStatus.Cancelled,
        BankStatus.Deleted,
        BankStatus.Annulled,
        BankStatus.PaymentUnsigned
    };
    /// <summary>
    /// Empty when CURRENCY_PAYMENT_PREFIX is unset or empty; otherwise the value plus a slash,
    /// prepended to every request path.
    /// </summary>
    private string _prefix = string.Empty;
    
    /// <inheritdoc />
    public int Priority => 0;

    /// <inheritdoc />
    public Func<int, bool, bool> Expression => (c, r) => true;

    /// <inheritdoc />
    public RaiffeisenMessageType MessageType => RaiffeisenMessageType.GetCurrencyPaymentStatusRequest;
    
    private readonly Serilog.ILogger _log = Log.ForContext<CurrencyStatusRequestStrategy>();

    /// <summary>
    /// Initializes a new instance of the <see cref="CurrencyStatusRequestStrategy"/> class.
    /// </summary>
    /// <param name="config">Configuration instance.</param>
    /// <param name="client">An instance of <see cref="IApiClient"/> to interact with the API.</param>
    /// <param name="statusProcessor">An instance of <see cref="ICurrencyPaymentDocumentStatusProcessor"/> to process the status request.</param>
    public CurrencyStatusRequestStrategy(IConfigBase config, IApiClient client, ICurrencyPaymentDocumentStatusProcessor statusProcessor)
    {
        _config = config ?? throw new ArgumentNullException(nameof(config));
        _client = client;
        _statusProcessor = statusProcessor;
        var prefix = _config["CURRENCY_PAYMENT_PREFIX"];
        if (!string.IsNullOrEmpty(prefix))
        {
            // For a prefix 'gw' and message id 'M1' the group path becomes
            // 'gw/v2/currency-transfers/iso20022/M1/status'.
            _prefix = prefix + "/";
        }
    }

    /// <inheritdoc />
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="InvalidOperationException"></exception>
    /// <exception cref="UnauthorizedAccessException"></exception>
    /// <exception cref="HttpRequestException"></exception>
    public async Task ExecuteAsync(StatusRequestEntity statusRequest, RequestMessageEntity requestEntity,
        CancellationToken cancellationToken = default)
    {
        var msgId = statusRequest.ExternalId;
        // Only the first child's id is used, so a message with several payment blocks has just one
        // of them queried.
        var pmtInfId = statusRequest.ChildStatusRequests?.FirstOrDefault()?.ExternalId;
        var response = await _client.GetWithAccessTokenAsync(
            $"{_prefix}v2/currency-transfers/iso20022/{msgId}/status",
            statusRequest.UserId,
            requestEntity,
            cancellationToken: cancellationToken);
        var messageStatus = _statusProcessor.ProcessGroupStatus(msgId, response);
        // The group status is stored first and stands if the per-payment request is skipped.
        statusRequest.Status = messageStatus.BankStatus;

        if (messageStatus.BankStatus == BankStatus.Default 
            || !_finalStatuses.Contains(messageStatus.BankStatus))
        {
            // Without a child id, a non-final group status is kept as is and no second request is
            // made.
            if (!string.IsNullOrEmpty(pmtInfId))
            {
                _log.Information("Group status not found for currency payment {ExternalId}, requesting individual status with PmtInfId: {PmtInfId}", msgId, pmtInfId);
                var individualResponse = await _client.GetWithAccessTokenAsync(
                    $"{_prefix}v2/currency-transfers/iso20022/{msgId}/payments/{pmtInfId}/status",
                    statusRequest.UserId,
                    requestEntity,
                    cancellationToken: cancellationToken);
                
                var individualStatus = _statusProcessor.ProcessIndividualStatus(pmtInfId, individualResponse);
                // The payment status overrides the group status on the entity, the first child and
                // the response object; the group's creation time is kept.
                statusRequest.Status = individualStatus.BankStatus;
                
                var childEntity = statusRequest.ChildStatusRequests?.FirstOrDefault();
                if (childEntity != null)
                {
                    childEntity.Status = individualStatus.BankStatus;
                }
                
                messageStatus.BankStatus = individualStatus.BankStatus;
                messageStatus.OperationDate = individualStatus.OperationDate;
                messageStatus.ValDate = individualStatus.ValDate;
                messageStatus.Message = individualStatus.Message;
            }
        }

        // The response type is GetPaymentStatusResponse even though the request type is the
        // currency one.
        requestEntity.Response = new ResponseMessageEntity
        {
            MessageType = RaiffeisenMessageType.GetPaymentStatusResponse,
            Content = messageStatus.ToBlob()
        };

        // Logs the final status after any override.
        _log.Information("Currency payment status request for document: {ExternalId}, status: {Status}", msgId, statusRequest.Status);
    }
}
