/*
 * Reports this adapter's identity and state to the local gateway over gRPC. The adapter id and
 * titles come from the configuration service, the configured flag from the app mode service, and
 * the ports from the raw config. The request is fully built, and the gateway port checked, before
 * any channel is opened. The call is then handed to the inherited ExecuteAsync with a client
 * factory and a delegate. A per-call GUID and the current Accept-Language metadata are logged, so
 * a send can be matched in the logs.
 */
using Google.Protobuf.WellKnownTypes;
using Grpc.Net.Client;
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Interfaces.Configuration;
using CYRIBEX.TransitAgent.Adapter.Interfaces.Grpc;
using CYRIBEX.TransitAgent.Adapter.Interfaces.SSL;
using CYRIBEX.TransitAgent.Gateway.Model.Metadata;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;
using static CYRIBEX.TransitAgent.Gateway.Model.Metadata.AdditionalMetadata;

namespace CYRIBEX.TransitAgent.Adapter.Services.Grpc;

public class GrpcAdapterClientBase : GrpcClientBase, IGrpcAdapterClient
{
    private readonly IConfigurationService _configurationService;
    private readonly IAppModeService _appModeService;
    private readonly IConfigBase _config;
    private readonly ILogger _log = Log.ForContext<GrpcAdapterClientBase>();

    public GrpcAdapterClientBase(
        ICertificateService certificateService,
        IConfigurationService configurationService,
        IAppModeService appModeService,
        IConfigBase config) : base(certificateService)
    {
        _configurationService = configurationService
            ?? throw new ArgumentNullException(nameof(configurationService));
        _config = config ?? throw new ArgumentNullException(nameof(config));
        _appModeService = appModeService ?? throw new ArgumentNullException(nameof(appModeService));
    }

    public async Task SendAdapterInfoToGatewayAsync(CancellationToken cancellationToken = default)
    {
        // A fresh GUID for each send; it goes into the log line and is also passed to ExecuteAsync
        // as the call's identifier.
        var guid = Guid.NewGuid().ToString();
        _log.Information("Sending adapter info to gateway, guid: {Guid}, localization: {Localization}",
            guid,
            LocalizationMetadata.Get("Accept-Language")?.Value);

        // IsConfigured is the inverse of ConfigurationMode, so an adapter still running in
        // configuration mode reports false. ConfigurationPort is copied as-is, even when empty.
        var request = new AdapterInfo
        {
            AdapterId = _configurationService.AdapterId,
            Title = _configurationService.Title,
            EnTitle = _configurationService.EnTitle,
            Address = Localhost,
            IsConfigured = !_appModeService.ConfigurationMode,
            ConfigurationPort = _config["CONFIGURATION_PORT"]
        };
        var grpcPort = _config["GRPC_PORT"];
        // ExchangePort is set only when GRPC_PORT has text; otherwise the field keeps its protobuf
        // default.
        if (!string.IsNullOrWhiteSpace(grpcPort))
        {
            request.ExchangePort = grpcPort;
        }

        var gatewayPort = _config["GATEWAY_PORT"];
        // A missing gateway port ends the call here, before any connection is attempted, so the
        // gateway address is never built with an empty port.
        if (string.IsNullOrWhiteSpace(gatewayPort))
        {
            throw new Exception("Gateway port is not defined");
        }

        await ExecuteAsync("https://localhost:" + gatewayPort, guid, (channel) => new GatewayConfigurationService.GatewayConfigurationServiceClient(channel), async (client) =>
        {
            return await client.SendAdapterInfoToGatewayAsync(
                request,
                headers: LocalizationMetadata,
                cancellationToken: cancellationToken);
        });
    }
}
