/*
 * Handles the adapter message service calls on this side: incoming envelopes are stored, stored
 * messages are handed out up to a requested limit, and confirmed ones are deleted by external id
 * and adapter id. All three handlers pass straight through to the message storage service, which
 * holds the state they share.
 */
using Grpc.Core;
using JetBrains.Annotations;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using CYRIBEX.TransitAgent.Adapter.Services.Grpc;
using CYRIBEX.TransitAgent.Gateway.Model;
using CYRIBEX.TransitAgent.Gateway.Services.Grpc.Message;
using CYRIBEX.TransitAgent.Gateway.Services.Message;
using Serilog;

namespace CYRIBEX.TransitAgent.Gateway.Services.Grpc.Message;

/// <inheritdoc />
[UsedImplicitly]
public class GrpcMessageService : AdapterMessageService.AdapterMessageServiceBase
{
  private readonly IMessageStorageService _messageStorageService;
  private readonly ILogger _log = Log.ForContext<GrpcMessageService>();

  public GrpcMessageService(IMessageStorageService messageStorageService) =>
    _messageStorageService = messageStorageService;

  public override async Task<Empty> SendMessage(Envelope request, ServerCallContext context)
  {
    _log.Information(
      "Received send request, adapter id #{AdapterId}, external id #{ExternalId}",
      request.AdapterId,
      request.ExternalId);
    var message = new ExchangeMessage
    {
      AdapterId = request.AdapterId,
      ExternalId = request.ExternalId,
      Content = request.Content.ToByteArray()
    };
    // The content bytes are copied out of the envelope before the message is stored.
    await _messageStorageService.AddAsync(message, context.CancellationToken);

    return new Empty();
  }

  public override async Task<ResponseMessageList> GetMessages(ResponsesRequest request, ServerCallContext context)
  {
    _log.Information("Received get messages request, limit {Limit}", request.Limit);
    var messages = await _messageStorageService.GetAsync(request.Limit, context.CancellationToken);
    // When nothing is stored, an empty list is returned rather than an error.
    if (!messages.Any())
    {
      _log.Information("Not found response messages");
      return new ResponseMessageList();
    }

    _log.Information(
      "Found {Count} response messages, external ids #{Ids}",
      messages.Length,
      string.Join(", ", messages.Select(message => message.ExternalId)));
    var response = new ResponseMessageList();
    // Each stored message goes back as an envelope carrying its external id, adapter id and copied
    // content.
    response.Envelopes.AddRange(
      messages.Select(message =>
        new Envelope
        {
          ExternalId = message.ExternalId,
          AdapterId = message.AdapterId,
          Content = ByteString.CopyFrom(message.Content)
        }));
    return response;
  }

  public override async Task<Empty> SendConfirmations(RequestMessageConfirmations request, ServerCallContext context)
  {
    _log.Information(
      "Received confirmation request, IDs: {IDs}",
      string.Join(", ", request.ExternalIds));
    // The confirmed external ids are passed to storage together with the request's adapter id.
    await _messageStorageService.DeleteAsync(request.ExternalIds.ToArray(), request.AdapterId, context.CancellationToken);

    return new Empty();
  }
}
