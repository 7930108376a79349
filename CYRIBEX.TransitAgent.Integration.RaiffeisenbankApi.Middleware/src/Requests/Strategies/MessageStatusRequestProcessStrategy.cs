/*
 * Reads a status query from the terminal, finds its user by hash and resolves which document
 * number to look up. It loads the status request for that number, or first builds one from the
 * newest stored payment message and saves it. It then runs a status strategy, or replays the last
 * successful answer when none applies. Once the status request is in hand, the run adds one
 * StatusRequest message marked Success or Failed and saves it. A missing user or payment returns
 * MessageStatusError with nothing stored.
 */
using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Adapter.Interfaces;
using CYRIBEX.TransitAgent.Common.Contracts.Adapter;
using CYRIBEX.TransitAgent.Common.Enums;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Common.Interfaces;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Message;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Status.Processors.RegularPayment;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Status.RequestStrategies.RegularPayment;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Adapter;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Adapter.Requests;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Enums;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Extensions;
using Serilog;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Requests.Strategies;

/// <summary>
/// The status of a payment message (MsgId in PackageExternalId, else in ExternalId): its status request, made
/// from the pain.001 the adapter holds under that document number when there is none yet, is run through the
/// status strategy of the message's type (full ruble status or currency status), and the answer goes back as a
/// transit message. A final status is answered again with the last answer given, without asking the bank again.
/// When the user has several status requests for that number, the earliest (lowest Id) is the one used.
/// </summary>
public class MessageStatusRequestProcessStrategy : IRequestProcessStrategy
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly IRegularPaymentDocumentStatusProcessor _processor;
    /// <summary>
    /// Every registered status strategy; each call filters them by MessageType.
    /// </summary>
    private readonly IEnumerable<IStatusRequestStrategy> _strategies;
    private readonly ILogger _log = Log.ForContext<MessageStatusRequestProcessStrategy>();

    public MessageStatusRequestProcessStrategy(IUnitOfWork unitOfWork, IRegularPaymentDocumentStatusProcessor processor,
        IEnumerable<IStatusRequestStrategy> strategies)
    {
        _unitOfWork = unitOfWork ?? throw new ArgumentNullException(nameof(unitOfWork));
        _processor = processor ?? throw new ArgumentNullException(nameof(processor));
        _strategies = strategies ?? throw new ArgumentNullException(nameof(strategies));
    }

    public AdapterRequestType Type => AdapterRequestType.MessageStatusRequest;

    public async Task<IAdapterRequestContent> ExecuteAsync(byte[] content, CancellationToken cancellationToken = default)
    {
        var request = content.ToModel<MessageStatusRequestContent>();
        var user = await _unitOfWork.UserRepository.GetEntityAsync(u => u.Hash == request.UserHash, cancellationToken: cancellationToken);
        if (user == null)
        {
            return Error("Не найден пользователь для запроса статуса");
        }

        // PackageExternalId wins when non-empty: with PackageExternalId "" and ExternalId "42",
        // the lookup uses "42".
        var externalId = string.IsNullOrEmpty(request.PackageExternalId) ? request.ExternalId : request.PackageExternalId;
        var statusRequest = await GetStatusRequestAsync(user.Id, externalId, cancellationToken);
        if (statusRequest == null)
        {
            // Takes the newest (highest Id) message of either payment type for this number.
            // Messages without Content are passed over, since the status request is built from the
            // pain.001 they hold.
            var payment = (await _unitOfWork.RequestMessageRepository.GetEntitiesAsync(
                predicate: r => r.UserId == user.Id && r.DocumentNumber == externalId && r.Content != null
                                && (r.MessageType == RaiffeisenMessageType.PaymentRequest || r.MessageType == RaiffeisenMessageType.CurrencyPaymentRequest),
                orderBy: q => q.OrderByDescending(r => r.Id), limit: 1, cancellationToken: cancellationToken)).FirstOrDefault();
            if (payment == null)
            {
                return Error($"Не найден платёж {externalId}");
            }

            await _processor.CreateStatusRequestAsync(user.Id, payment, cancellationToken: cancellationToken);
            // The status request is read back after the save, through the same lookup as above and
            // with its children. If that still finds none, the InvalidOperationException leaves
            // this method, since it is outside the try below, and nothing is recorded.
            await _unitOfWork.SaveAsync(cancellationToken);
            statusRequest = await GetStatusRequestAsync(user.Id, externalId, cancellationToken)
                            ?? throw new InvalidOperationException($"Не найден идентификатор сообщения в платеже {externalId}");
        }

        // Stored below whether the status request succeeds or fails; its Content is the raw query.
        var requestEntity = new RequestMessageEntity
        {
            DocumentNumber = externalId,
            MessageType = RaiffeisenMessageType.StatusRequest,
            Content = content,
            UserId = user.Id
        };
        // UnknownType defers to the stored status request's type, and payment types map to their
        // status query types. For example, UnknownType with a stored CurrencyPaymentRequest gives
        // GetCurrencyPaymentStatusRequest. Any other type is kept unchanged.
        var type = (request.Type == RaiffeisenMessageType.UnknownType ? statusRequest.MessageType : request.Type) switch
        {
            RaiffeisenMessageType.PaymentRequest => RaiffeisenMessageType.GetFullPaymentStatusRequest,
            RaiffeisenMessageType.CurrencyPaymentRequest => RaiffeisenMessageType.GetCurrencyPaymentStatusRequest,
            var other => other
        };
        // Picks the highest-Priority strategy of that type whose Expression accepts the current
        // Count and finality. It is null when none accepts, which the branches below handle.
        var strategy = _strategies.Where(s => s.MessageType == type)
            .OrderByDescending(s => s.Priority)
            .FirstOrDefault(s => s.Expression(statusRequest.Count, statusRequest.Status.IsFinalStatus()));
        string? error = null;
        try
        {
            if (strategy != null)
            {
                await strategy.ExecuteAsync(statusRequest, requestEntity, cancellationToken);
                // Count grows only when the strategy returns without throwing.
                statusRequest.Count++;
            }
            else if (statusRequest.Status.IsFinalStatus())
            {
                // First throws when no earlier successful StatusRequest message exists, and the
                // catch turns that into a Failed record. The answer's type and content are copied
                // into a new response entity.
                var answered = (await _unitOfWork.RequestMessageRepository.GetEntitiesAsync(
                    predicate: r => r.UserId == user.Id && r.DocumentNumber == externalId
                                    && r.MessageType == RaiffeisenMessageType.StatusRequest && r.Status == MessageStatus.Success,
                    orderBy: q => q.OrderByDescending(r => r.Id), limit: 1, includeProperties: [nameof(RequestMessageEntity.Response)],
                    cancellationToken: cancellationToken)).First();
                requestEntity.Response = new ResponseMessageEntity
                {
                    MessageType = answered.Response!.MessageType,
                    Content = answered.Response.Content
                };
            }
            else
            {
                // There is neither a strategy nor a final status, so this also ends as a Failed
                // record.
                throw new NotSupportedException($"No status strategy for message type {type}");
            }
        }
        catch (Exception e)
        {
            // Any exception from the branches above, cancellation included, becomes the error text
            // returned to the terminal.
            _log.Error(e, "Status request of {ExternalId} failed: {Message}", externalId, e.Message);
            error = e.Message;
        }

        MessageImportService.SetStatus(requestEntity, error == null ? MessageStatus.Success : MessageStatus.Failed, error);
        // CancellationToken.None lets the outcome be stored even when the caller's token has been
        // cancelled.
        await _unitOfWork.RequestMessageRepository.AddAsync(requestEntity, CancellationToken.None);
        await _unitOfWork.SaveAsync(CancellationToken.None);
        if (error != null)
        {
            return Error(error);
        }

        // Response here was set by the strategy or by the replay. DocumentNumber is the query's
        // own ExternalId, even when PackageExternalId chose the status request.
        return new AdapterRequestContent
        {
            Type = AdapterRequestType.TransitMessage,
            Content = new RaiffeisenExchangeMessage
            {
                DocumentNumber = request.ExternalId,
                MessageType = requestEntity.Response!.MessageType,
                UserHash = request.UserHash,
                MessageContent = requestEntity.Response.Content
            }.ToBlob()
        };
    }

    /// <summary>
    /// Loads ChildStatusRequests along with the single status request taken.
    /// </summary>
    private async Task<StatusRequestEntity?> GetStatusRequestAsync(int userId, string externalId, CancellationToken cancellationToken) =>
        (await _unitOfWork.StatusRequestRepository.GetEntitiesAsync(s => s.UserId == userId && s.ExternalId == externalId,
            q => q.OrderBy(s => s.Id), 1, [nameof(StatusRequestEntity.ChildStatusRequests)], cancellationToken: cancellationToken)).FirstOrDefault();

    /// <summary>
    /// Failures go back as MessageStatusError content that carries only the message text.
    /// </summary>
    private static AdapterRequestContent Error(string error) => new()
    {
        Type = AdapterRequestType.MessageStatusError,
        Content = new RequestErrorContent { Error = error }.ToBlob()
    };
}
