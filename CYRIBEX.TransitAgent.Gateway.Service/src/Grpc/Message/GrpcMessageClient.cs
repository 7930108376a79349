/*
 * Sends message traffic to an adapter's message service over gRPC: pushing one message, pulling a
 * batch of pending messages, and confirming received ones by external id. Each method checks its
 * arguments and creates a fresh GUID that tags its log lines. It then hands the base ExecuteAsync
 * the target address, that GUID, a factory that wraps the channel in a message-service client, and
 * the call to make. The methods share no state beyond the logger and the base class.
 */
using Grpc.Core;
using Grpc.Net.Client;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using JetBrains.Annotations;
using CYRIBEX.TransitAgent.Adapter.Services.Grpc;
using CYRIBEX.TransitAgent.Adapter.Interfaces.SSL;
using CYRIBEX.TransitAgent.Gateway.Model;
using CYRIBEX.TransitAgent.Gateway.Services.Grpc.Message;
using Serilog;

namespace CYRIBEX.TransitAgent.Gateway.Services.Grpc.Message;

/// <inheritdoc cref="IGrpcMessageClient" />
[UsedImplicitly]
public class GrpcMessageClient : GrpcClientBase, IGrpcMessageClient
{
  private readonly ILogger _log = Log.ForContext<GrpcMessageClient>();

  public GrpcMessageClient(ICertificateService certificates)
    : base(certificates)
  {
  }

  public async Task SendMessageAsync(
    string address,
    IExchangeMessage message,
    CancellationToken cancellationToken = default)
  {
    // A null address or message throws before any logging or network call.
    ArgumentNullException.ThrowIfNull(address);
    ArgumentNullException.ThrowIfNull(message);

    // The GUID correlates this call's log entries with those passed through ExecuteAsync.
    var guid = Guid.NewGuid().ToString();

    _log.Information(
      "Sending message to adapter, adapter id #{AdapterId}, address: {Address}, external Id: {ExternalId}, guid: {Guid}",
      message.AdapterId,
      address,
      message.ExternalId,
      guid);
    // The content bytes are copied into the protobuf ByteString together with the external id.
    var request = new Envelope
    {
      ExternalId = message.ExternalId,
      Content = ByteString.CopyFrom(message.Content)
    };

    await ExecuteAsync<AdapterMessageService.AdapterMessageServiceClient, Empty>(
      address: address,
      guid: guid,
      func: channel => new AdapterMessageService.AdapterMessageServiceClient(channel),
      execute: async client => await client.SendMessageAsync(request, cancellationToken: cancellationToken));
  }

  public async Task<IEnumerable<IExchangeMessage>> GetMessagesAsync(string address,
    int adapterId,
    int limit,
    CancellationToken cancellationToken = default)
  {
    ArgumentNullException.ThrowIfNull(address);

    var guid = Guid.NewGuid().ToString();

    _log.Information(
      "Sending message request to adapter, adapter id #{AdapterId}, address: {Address}, guid: {Guid}",
      adapterId,
      address,
      guid);
    // Limit caps how many messages the adapter returns in this batch.
    var request = new ResponsesRequest
    {
      Limit = limit
    };

    var response = await ExecuteAsync<AdapterMessageService.AdapterMessageServiceClient, ResponseMessageList>(
      address,
      guid,
      channel => new AdapterMessageService.AdapterMessageServiceClient(channel),
      async client => await client.GetMessagesAsync(request, cancellationToken: cancellationToken));

    var results = response.Envelopes;
    _log.Information(
      "Received {Count} responses from adapter, adapter id #{AdapterId}, limit: {Limit}, guid: {Guid}",
      results.Count,
      adapterId,
      limit,
      guid);
    // Every returned message is stamped with the adapterId argument, and the result is
    // materialized into an array.
    return results
      .Select(e => new ExchangeMessage
      {
        ExternalId = e.ExternalId,
        AdapterId = adapterId,
        Content = e.Content.ToByteArray()
      })
      .ToArray();
  }

  /// <summary>
  /// Because externalIds follows the optional token, ids passed by position must come after an
  /// explicit token argument.
  /// </summary>
  public async Task SendConfirmationsAsync(
    string address,
    int adapterId,
    CancellationToken cancellationToken = default,
    params string[] externalIds)
  {
    ArgumentNullException.ThrowIfNull(address);
    ArgumentNullException.ThrowIfNull(externalIds);

    // The ids are joined only for the log line, e.g. "a, b".
    var documentNumbers = string.Join(", ", externalIds);
    var guid = Guid.NewGuid().ToString();

    _log.Information(
      "Sending received message confirmation to adapter, adapter id #{AdapterId}, address: {Address}, document numbers: {DocumentNumbers}, guid: {Guid}",
      adapterId,
      address,
      documentNumbers,
      guid);
    var request = new RequestMessageConfirmations();
    request.ExternalIds.AddRange(externalIds);

    await ExecuteAsync<AdapterMessageService.AdapterMessageServiceClient, Empty>(
      address, guid,
      channel => new AdapterMessageService.AdapterMessageServiceClient(channel),
      async client => await client.SendConfirmationsAsync(
        request,
        cancellationToken: cancellationToken));
  }
}
