/*
 * Sends adapter-management calls over gRPC to an adapter's configuration address rather than its
 * exchange address. Each call gets a fresh GUID for logging and looks up the adapter's channel by
 * id in channel storage. It then passes the configuration address, the GUID, a client factory and
 * the call itself to the base class's ExecuteAsync. An unknown adapter id throws from GetChannel
 * before any client is built. The config and metrics reads also attach localization metadata and
 * log its Accept-Language value.
 */
using CYRIBEX.TransitAgent.Adapter.Interfaces.SSL;
using CYRIBEX.TransitAgent.Adapter.Services.Grpc;
using CYRIBEX.TransitAgent.Gateway.Model.Metadata;
using CYRIBEX.TransitAgent.Gateway.Services.Channels;
using static GatewayConfigurationService;
using ILogger = Serilog.ILogger;
using Log = Serilog.Log;

namespace CYRIBEX.TransitAgent.Gateway.Services.Grpc.Client;

/// <inheritdoc cref="IGrpcConfigClient"/>
public class GrpcConfigClient : GrpcClientBase, IGrpcConfigClient
{
    /// <summary>
    /// Used only to turn an adapter id into its channel and configuration address.
    /// </summary>
    private readonly IChannelStorageService _channelStorageService;

    private readonly ILogger _log = Log.ForContext<GrpcConfigClient>();

    /// <summary>
    /// Конструктор
    /// </summary>
    public GrpcConfigClient(ICertificateService certificates, IChannelStorageService channelStorageService)
        : base(certificates)
    {
        _channelStorageService = channelStorageService ?? throw new ArgumentNullException(nameof(channelStorageService));
    }

    /// <inheritdoc/>
    public async Task<AdapterConfigResponse> GetAdapterConfigAsync(AdapterConfigRequest request, CancellationToken cancellationToken = default)
    {
        // The GUID ties this log line to whatever ExecuteAsync logs for the same call.
        var guid = Guid.NewGuid().ToString();
        // If the metadata lookup returns null, the ?. operator logs the localization as null
        // instead of throwing.
        _log.Information("Sending get adapter config request, adapter id: {Id}, guid: {Guid}, localization: {Localization}",
            request.AdapterId, guid, AdditionalMetadata.LocalizationMetadata.Get("Accept-Language")?.Value);

        // Throws for an adapter with no registered channel.
        var channel = _channelStorageService.GetChannel(request.AdapterId);

        // Inside the factory lambda, channel is the parameter ExecuteAsync supplies, which hides
        // the local adapter channel.
        return await ExecuteAsync<GatewayConfigurationServiceClient, AdapterConfigResponse>(
            channel.ConfigAddress, guid,
            (channel) => new GatewayConfigurationServiceClient(channel),
            async (client) => await client.GetAdapterConfigAsync(request, AdditionalMetadata.LocalizationMetadata, cancellationToken: cancellationToken));
    }

    /// <inheritdoc/>
    public async Task SetAdapterConfigAsync(ConfigRequest request, CancellationToken cancellationToken = default)
    {
        var guid = Guid.NewGuid().ToString();
        _log.Information("Sending set adapter config request, adapter id: {Id}, guid: {Guid}",
            request.AdapterId, guid);

        var channel = _channelStorageService.GetChannel(request.AdapterId);

        // Empty is the response type for a call with no result, and the result is discarded.
        await ExecuteAsync<GatewayConfigurationServiceClient, Google.Protobuf.WellKnownTypes.Empty>(
            channel.ConfigAddress, guid,
            (channel) => new GatewayConfigurationServiceClient(channel),
            async (client) => await client.SetAdapterConfigAsync(request, cancellationToken: cancellationToken));
    }

    /// <inheritdoc/>
    public async Task<PingResponse> PingAdapterAsync(PingAdapterRequest request, CancellationToken cancellationToken = default)
    {
        var guid = Guid.NewGuid().ToString();
        _log.Information("Ping adapter, adapter id: {Id}, guid: {Guid}",
            request.AdapterId, guid);

        // A ping goes to the configuration address, so it reaches the adapter even when no
        // exchange port is set.
        var channel = _channelStorageService.GetChannel(request.AdapterId);

        return await ExecuteAsync<GatewayConfigurationServiceClient, PingResponse>(
            channel.ConfigAddress, guid,
            (channel) => new GatewayConfigurationServiceClient(channel),
            async (client) => await client.PingAdapterAsync(request, cancellationToken: cancellationToken));
    }

    /// <inheritdoc/>
    public async Task RestartAdapterAsync(RestartAdapterRequest request, CancellationToken cancellationToken = default)
    {
        var guid = Guid.NewGuid().ToString();
        _log.Information("Restart adapter, adapter id: {Id}, guid: {Guid}",
            request.AdapterId, guid);

        // Looked up on each call, so a route updated in storage is used at once.
        var channel = _channelStorageService.GetChannel(request.AdapterId);

        await ExecuteAsync<GatewayConfigurationServiceClient, Google.Protobuf.WellKnownTypes.Empty>(
            channel.ConfigAddress, guid,
            (channel) => new GatewayConfigurationServiceClient(channel),
            async (client) => await client.RestartAdapterAsync(request, cancellationToken: cancellationToken));
    }

    /// <inheritdoc/>
    public async Task<LogResponse> GetAdapterLogAsync(LogRequest request, CancellationToken cancellationToken = default)
    {
        var guid = Guid.NewGuid().ToString();
        _log.Information("Sending adapter log request, adapter id: {Id}, guid: {Guid}",
            request.AdapterId, guid);

        // The same lookup as the other calls; an unknown id throws here.
        var channel = _channelStorageService.GetChannel(request.AdapterId);

        return await ExecuteAsync<GatewayConfigurationServiceClient, LogResponse>(
            channel.ConfigAddress, guid,
            (channel) => new GatewayConfigurationServiceClient(channel),
            async (client) => await client.GetAdapterLogAsync(request, cancellationToken: cancellationToken));
    }

    /// <inheritdoc/>
    public async Task<AdapterMetricsResponse> GetAdapterMetricsAsync(AdapterMetricsRequest request, CancellationToken cancellationToken = default)
    {
        var guid = Guid.NewGuid().ToString();
        _log.Information("Sending get adapter metrics request, adapter id: {Id}, guid: {Guid}, localization: {Localization}",
            request.AdapterId, guid, AdditionalMetadata.LocalizationMetadata.Get("Accept-Language")?.Value);

        var channel = _channelStorageService.GetChannel(request.AdapterId);

        // Like GetAdapterConfigAsync, this call passes the localization metadata to the adapter.
        return await ExecuteAsync<GatewayConfigurationServiceClient, AdapterMetricsResponse>(
            channel.ConfigAddress, guid,
            (channel) => new GatewayConfigurationServiceClient(channel),
            async (client) => await client.GetAdapterMetricsAsync(request, AdditionalMetadata.LocalizationMetadata, cancellationToken: cancellationToken));
    }
}
