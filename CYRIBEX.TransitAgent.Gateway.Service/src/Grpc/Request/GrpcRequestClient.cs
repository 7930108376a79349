/*
 * Sends gateway-side gRPC calls to an adapter at a given address. Each method checks the address,
 * makes a fresh GUID for the call, logs it, and hands the address, GUID, a factory for
 * AdapterRequestServiceClient and one RPC to the base class's ExecuteAsync, whose awaited result
 * it returns.
 */
using Grpc.Net.Client;
using CYRIBEX.TransitAgent.Adapter.Interfaces.SSL;
using CYRIBEX.TransitAgent.Adapter.Services.Grpc;
using Serilog;
using ILogger = Serilog.ILogger;

namespace CYRIBEX.TransitAgent.Gateway.Services.Grpc.Request;

/// <summary>
/// Grpc request client
/// </summary>
public class GrpcRequestClient : GrpcClientBase, IGrpcRequestClient
{
    private readonly ILogger _log = Log.ForContext<GrpcRequestClient>();
    
    /// <summary>
    /// Constructor
    /// </summary>
    public GrpcRequestClient(ICertificateService certificates) : base(certificates)
    {
        
    }

    /// <summary>
    /// Send request
    /// </summary>
    public async Task<AdapterResponse> SendRequestAsync(string address, AdapterRequest request, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(address);

        // A new id per call is logged here and also passed to ExecuteAsync, so this call's log
        // line can be matched with whatever the base class records for the same call.
        var uuid = Guid.NewGuid().ToString();
        
        _log.Information("Sending auth code request url, adapter id: {Id}, address: {Address}, guid: {Guid}", request.AdapterId, address, uuid);
        
        return await ExecuteAsync(address, uuid, channel => new AdapterRequestService.AdapterRequestServiceClient(channel),
            async client => await client.SendRequestAsync(request, cancellationToken: cancellationToken));
    }

    /// <summary>
    /// Get adapter monitoring
    /// </summary>
    public async Task<MonitoringResponse> GetAdapterMonitoringInfoAsync(string address, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(address);

        var uuid = Guid.NewGuid().ToString();
        
        _log.Information("Send get monitoring info request, address: {Address}, guid: {Guid}", address, uuid);

        return await ExecuteAsync(address, uuid, channel => new AdapterRequestService.AdapterRequestServiceClient(channel),
            async client => await client.GetAdaptersMonitoringAsync(new (), cancellationToken: cancellationToken));
    }
}
