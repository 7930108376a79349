using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using CYRIBEX.TransitAgent.Adapter.Database;
using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Adapter.Interfaces.Configuration;
using CYRIBEX.TransitAgent.Gateway.Services.Grpc.Message;
using Serilog;
using System.Globalization;
using System.Linq.Expressions;

namespace CYRIBEX.TransitAgent.Adapter.Services.Grpc;

/// <summary>
/// The adapter side of AdapterMessageService on GRPC_PORT, generic over the adapter's stored request. A message from
/// the gateway is stored as a request (its Status set to ReceivedOnAdapter unless the adapter set one); GetMessages
/// hands back the requests whose response is ready and not yet confirmed (NotConfirmedResponses), with the request Id
/// and the number of its status changes as ExternalId ("Id-N"), so that each later status is a message of its own, and
/// leaves their status as it is; SendConfirmations marks them ReceivedOnTerminal unless the status changed since.
/// </summary>
public abstract class AdapterMessageGrpcServiceBase<TUnitOfWork, TRequestMessage, TMessageType> : AdapterMessageService.AdapterMessageServiceBase
    where TUnitOfWork : IRequestMessageUnitOfWork<TRequestMessage>
    where TRequestMessage : RequestMessageEntityBase<TMessageType>
    where TMessageType : System.Enum
{
    private readonly ILogger _log = Log.ForContext<AdapterMessageGrpcServiceBase<TUnitOfWork, TRequestMessage, TMessageType>>();

    protected AdapterMessageGrpcServiceBase(TUnitOfWork unitOfWork, IConfigurationService configurationService)
    {
        UnitOfWork = unitOfWork ?? throw new ArgumentNullException(nameof(unitOfWork));
        ConfigurationService = configurationService ?? throw new ArgumentNullException(nameof(configurationService));
    }

    protected TUnitOfWork UnitOfWork { get; }

    protected IConfigurationService ConfigurationService { get; }

    /// <summary>
    /// Navigation properties loaded with the requests handed back, such as the response and the status history.
    /// </summary>
    protected virtual string[]? IncludeProperties => null;

    /// <summary>
    /// Requests whose response waits for the gateway.
    /// </summary>
    protected virtual Expression<Func<TRequestMessage, bool>> NotConfirmedResponses =>
        e => e.Status == MessageStatus.ReadyToSendFromAdapter || e.Status == MessageStatus.SendToTerminal;

    /// <summary>
    /// Builds the request to store from the adapter's exchange message in envelope.Content.
    /// </summary>
    protected abstract Task<TRequestMessage> CreateRequestMessageAsync(Envelope envelope, CancellationToken cancellationToken);

    /// <summary>
    /// The adapter's exchange message that carries the response of request to the terminal.
    /// </summary>
    protected abstract byte[] CreateResponseContent(TRequestMessage request);

    public override async Task<Empty> SendMessage(Envelope request, ServerCallContext context)
    {
        _log.Information("Received message, external id: {ExternalId}", request.ExternalId);
        var entity = await CreateRequestMessageAsync(request, context.CancellationToken);
        if (entity.Status == MessageStatus.UnknownStatus)
        {
            entity.Status = MessageStatus.ReceivedOnAdapter;
        }

        await UnitOfWork.RequestMessageRepository.AddAsync(entity, context.CancellationToken);
        await UnitOfWork.SaveAsync(context.CancellationToken);
        return new Empty();
    }

    public override async Task<ResponseMessageList> GetMessages(ResponsesRequest request, ServerCallContext context)
    {
        var entities = (await UnitOfWork.RequestMessageRepository.GetEntitiesAsync(
            predicate: NotConfirmedResponses,
            orderBy: query => query.OrderBy(e => e.Id),
            limit: request.Limit > 0 ? request.Limit : null,
            includeProperties: IncludeProperties,
            cancellationToken: context.CancellationToken)).ToArray();

        var response = new ResponseMessageList();
        foreach (var entity in entities)
        {
            response.Envelopes.Add(new Envelope
            {
                ExternalId = ExternalId(entity),
                AdapterId = ConfigurationService.AdapterId,
                Content = ByteString.CopyFrom(CreateResponseContent(entity))
            });
        }

        _log.Information("Handed back {Count} responses", entities.Length);
        return response;
    }

    public override async Task<Empty> SendConfirmations(RequestMessageConfirmations request, ServerCallContext context)
    {
        var ids = request.ExternalIds
            .Select(id => long.TryParse(id.Split('-')[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : (long?)null)
            .Where(id => id.HasValue)
            .Select(id => id!.Value)
            .ToArray();
        await ConfirmAsync(ids, request.ExternalIds.ToHashSet(), context.CancellationToken);
        _log.Information("Confirmed {Count} responses", ids.Length);
        return new Empty();
    }

    /// <summary>
    /// Marks the requests with these ids as received by the terminal when their status is the one handed back.
    /// </summary>
    protected virtual async Task ConfirmAsync(long[] ids, ISet<string> externalIds, CancellationToken cancellationToken)
    {
        var entities = (await UnitOfWork.RequestMessageRepository.GetEntitiesAsync(
            predicate: e => ids.Contains(e.Id), includeProperties: IncludeProperties, cancellationToken: cancellationToken))
            .Where(e => externalIds.Contains(ExternalId(e)));
        foreach (var entity in entities)
        {
            entity.Status = MessageStatus.ReceivedOnTerminal;
        }

        await UnitOfWork.SaveAsync(cancellationToken);
    }

    private static string ExternalId(TRequestMessage entity) =>
        string.Create(CultureInfo.InvariantCulture, $"{entity.Id}-{entity.GetStatusHistory.Length}");
}
