/*
 * Dispatches the gateway's requests to the adapter's request strategies and answers monitoring
 * queries; it is mapped only outside configuration mode. SendRequest turns the numeric request
 * type into AdapterRequestType, passes the raw content bytes to the strategy and copies the result
 * type and bytes into the reply. An AdapterException becomes a normal reply, so the gateway reads
 * the failure from the reply type rather than from the call status.
 */
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using CYRIBEX.TransitAgent.Adapter.Exceptions;
using CYRIBEX.TransitAgent.Adapter.Helpers;
using CYRIBEX.TransitAgent.Adapter.Interfaces;
using CYRIBEX.TransitAgent.Adapter.Services.Monitoring;
using CYRIBEX.TransitAgent.Common.Contracts.Adapter;
using CYRIBEX.TransitAgent.Common.Enums;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Gateway.Services.Grpc.Request;
using Serilog;

namespace CYRIBEX.TransitAgent.Adapter.Services.Grpc;

/// <summary>
/// The adapter side of AdapterRequestService on GRPC_PORT: a request is handled by the one registered
/// IRequestProcessStrategy of its type; an AdapterException becomes a RequestError reply with its code.
/// </summary>
public class AdapterRequestGrpcService : AdapterRequestService.AdapterRequestServiceBase
{
    private readonly IEnumerable<IRequestProcessStrategy> _strategies;
    private readonly IMonitoringServiceBase _monitoringService;
    private readonly ILogger _log = Log.ForContext<AdapterRequestGrpcService>();

    public AdapterRequestGrpcService(IEnumerable<IRequestProcessStrategy> strategies, IMonitoringServiceBase monitoringService)
    {
        _strategies = strategies ?? throw new ArgumentNullException(nameof(strategies));
        _monitoringService = monitoringService ?? throw new ArgumentNullException(nameof(monitoringService));
    }

    public override async Task<AdapterResponse> SendRequest(AdapterRequest request, ServerCallContext context)
    {
        // The cast is unchecked, so any number the gateway sends is passed on as an
        // AdapterRequestType.
        var type = (AdapterRequestType)request.Type;
        _log.Information("Received request {Type}, adapter id #{AdapterId}", type, request.AdapterId);
        try
        {
            var result = await _strategies.GetStrategy(type).ExecuteAsync(request.Content.ToByteArray(), context.CancellationToken);
            // Null content from a strategy becomes empty bytes, since a protobuf bytes field
            // cannot hold null.
            return new AdapterResponse
            {
                Type = (int)result.Type,
                Content = result.Content == null ? ByteString.Empty : ByteString.CopyFrom(result.Content)
            };
        }
        catch (AdapterException ex)
        {
            // Only AdapterException is turned into a RequestError reply with its message and code;
            // any other exception leaves the method and fails the call.
            _log.Warning(ex, "Request {Type} failed: {Message}", type, ex.Message);
            return new AdapterResponse
            {
                Type = (int)AdapterRequestType.RequestError,
                Content = ByteString.CopyFrom(new RequestErrorContent { Error = ex.Message, ErrorCode = ex.Code }.ToBlob())
            };
        }
    }

    public override async Task<MonitoringResponse> GetAdaptersMonitoring(Empty request, ServerCallContext context)
    {
        var info = await _monitoringService.GetCurrentAdapterMonitoringInfoAsync(context.CancellationToken);
        return new MonitoringResponse { Blob = ByteString.CopyFrom(info.ToBlob()) };
    }
}
