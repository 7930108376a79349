/*
 * Implements the server side of the adapter request gRPC service in the gateway. SendRequest
 * forwards a request to the channel that channel storage returns for its adapter id.
 * GetAdaptersMonitoring first gets the gateway's own monitoring info. It then asks every
 * configured route's adapter for its info through IGrpcRequestClient and serializes the combined
 * list into one blob. Adapters that fail are logged and left out, so the response can hold fewer
 * adapter entries than there are routes.
 */
using Grpc.Core;
using Google.Protobuf;
using CYRIBEX.TransitAgent.Adapter.Services.Monitoring;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Gateway.Services.Channels;
using Serilog;

namespace CYRIBEX.TransitAgent.Gateway.Services.Grpc.Request;

/// <summary>
/// Grpc request service
/// </summary>
public class GrpcRequestService : AdapterRequestService.AdapterRequestServiceBase
{
    private readonly IChannelStorageService _channelStorage;
    private readonly IMonitoringServiceBase _monitoringService;
    private readonly IGrpcRequestClient _grpcRequestClient;
    private readonly ILogger _log = Log.ForContext<GrpcRequestService>();
    
    /// <summary>
    /// Constructor
    /// </summary>
    public GrpcRequestService(IChannelStorageService channelStorage, IMonitoringServiceBase? monitoringServiceBase, IGrpcRequestClient grpcRequestClient)
    {
        _channelStorage = channelStorage ?? throw new ArgumentNullException(nameof(channelStorage));
        // The parameter is declared nullable, but null is rejected here, so the service cannot be
        // built without a monitoring service.
        _monitoringService = monitoringServiceBase ?? throw new ArgumentNullException(nameof(monitoringServiceBase));
        _grpcRequestClient = grpcRequestClient ?? throw new ArgumentNullException(nameof(grpcRequestClient));
    }

    /// <summary>
    /// Send request
    /// </summary>
    public override async Task<AdapterResponse> SendRequest(AdapterRequest request, ServerCallContext context)
    {
        _log.Information("Received get auth code request, adapter id #{AdapterId}", request.AdapterId);
        
        // The caller's cancellation token is passed on, so cancelling the incoming call also
        // cancels the forwarded one.
        return await _channelStorage.GetChannel(request.AdapterId)
            .SendRequestAsync(request, context.CancellationToken);
    }

    /// <summary>
    /// Get adapter monitoring info
    /// </summary>
    public override async Task<MonitoringResponse> GetAdaptersMonitoring(Google.Protobuf.WellKnownTypes.Empty request, ServerCallContext context)
    {
        var gatewayMonitoring = await _monitoringService.GetCurrentAdapterMonitoringInfoAsync(context.CancellationToken);
        var adaptersMonitoring = await GetAdaptersMonitoringAsync(context.CancellationToken);

        // The gateway entry is appended after the adapter entries; with two adapters answering,
        // the list holds three items and the gateway's is last.
        var result = new List<MonitoringInfoContract>(adaptersMonitoring) { gatewayMonitoring };
        return new MonitoringResponse
        {
            Blob = ByteString.CopyFrom(result.ToBlob())
        };
    }

    private async Task<MonitoringInfoContract[]> GetAdaptersMonitoringAsync(CancellationToken cancellationToken = default)
    {
        var result = new List<MonitoringInfoContract>();
        // Routes that are not configured are never contacted and add no entry.
        var routes = _channelStorage.GetRoutes()
            .Where(r => r.IsConfigured)
            .ToArray();
        
        // Adapters are queried one after another, so the total wait is the sum of the individual
        // call times.
        foreach (var route in routes)
        {
            try
            {
                // The target is built as address, colon, exchange port; a route with host
                // "adapter" and port 5001 gives "adapter:5001".
                var response = await _grpcRequestClient.GetAdapterMonitoringInfoAsync(route.Address + ":" + route.ExchangePort, cancellationToken);
                result.Add(response.Blob.ToByteArray().ToModel<MonitoringInfoContract>());
            }
            catch (Exception ex)
            {
                // Every exception, including one from cancellation, is caught and logged at
                // Information level, and the loop moves on to the next route.
                _log.Information(ex, "Error request monitoring info, adapter id: {AdapterId}, address: {Address}", route.AdapterId, route.Address);
            }
        }
        
        return result.ToArray();
    }
}
