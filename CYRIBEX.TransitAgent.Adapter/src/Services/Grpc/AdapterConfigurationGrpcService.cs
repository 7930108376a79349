/*
 * Answers the gateway's configuration calls on the adapter. It describes the settings page and
 * templates, saves new settings, reports whether the adapter serves requests or waits in
 * configuration mode, triggers a restart, and returns today's log as a zip and the health metrics.
 * Saving and restarting both go through IConfigurationService, whose Restart cancels the token the
 * host loop in App runs on.
 */
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Interfaces.Configuration;
using CYRIBEX.TransitAgent.Adapter.Interfaces.Diagnostic;
using CYRIBEX.TransitAgent.Adapter.Services.Monitoring;
using CYRIBEX.TransitAgent.Common.Extensions;
using Microsoft.Extensions.Localization;
using Newtonsoft.Json;
using Serilog;

namespace CYRIBEX.TransitAgent.Adapter.Services.Grpc;

/// <summary>
/// The adapter side of GatewayConfigurationService on CONFIGURATION_PORT: the calls the gateway makes to read and
/// change an adapter's settings, ping and restart it, and fetch its log and metrics.
/// </summary>
public class AdapterConfigurationGrpcService : GatewayConfigurationService.GatewayConfigurationServiceBase
{
    private readonly IConfigBase _config;
    private readonly IConfigurationService _configurationService;
    private readonly IAppModeService _appModeService;
    private readonly ILogFileService _logFileService;
    private readonly IMonitoringServiceBase _monitoringService;
    private readonly IStringLocalizerFactory _localizerFactory;
    /// <summary>
    /// A Serilog logger that tags its entries with this class as the source context.
    /// </summary>
    private readonly ILogger _log = Log.ForContext<AdapterConfigurationGrpcService>();

    public AdapterConfigurationGrpcService(
        IConfigBase config,
        IConfigurationService configurationService,
        IAppModeService appModeService,
        ILogFileService logFileService,
        IMonitoringServiceBase monitoringService,
        IStringLocalizerFactory localizerFactory)
    {
        _config = config ?? throw new ArgumentNullException(nameof(config));
        _configurationService = configurationService ?? throw new ArgumentNullException(nameof(configurationService));
        _appModeService = appModeService ?? throw new ArgumentNullException(nameof(appModeService));
        _logFileService = logFileService ?? throw new ArgumentNullException(nameof(logFileService));
        _monitoringService = monitoringService ?? throw new ArgumentNullException(nameof(monitoringService));
        _localizerFactory = localizerFactory ?? throw new ArgumentNullException(nameof(localizerFactory));
    }

    public override async Task<AdapterConfigResponse> GetAdapterConfig(AdapterConfigRequest request, ServerCallContext context)
    {
        _log.Information("Received get config request, adapter id #{AdapterId}", request.AdapterId);
        // ActualTitle below reads CultureInfo.CurrentCulture, so the title's language follows the
        // culture current when the response is built, as do the localized control titles.
        var localizer = LocalizerHelper.SetCultureAndGetLocalizer(
            context.RequestHeaders.Get("Accept-Language")?.Value, _localizerFactory);
        var controls = await _configurationService.GetConfigControls(_config, localizer, context.CancellationToken);
        // Version is major.minor.build of the assembly that holds App.
        var response = new AdapterConfigResponse
        {
            AdapterId = _configurationService.AdapterId,
            Title = _configurationService.ActualTitle,
            Config = ByteString.CopyFromUtf8(controls),
            Version = typeof(App).Assembly.GetName().Version!.ToString(3)
        };
        response.Templates.AddRange(_configurationService.GetTemplates(localizer));
        return response;
    }

    /// <summary>
    /// Saves the settings and, when that succeeded, restarts the adapter so that they take effect.
    /// </summary>
    public override async Task<Empty> SetAdapterConfig(ConfigRequest request, ServerCallContext context)
    {
        _log.Information("Received set config request, adapter id #{AdapterId}", request.AdapterId);
        // The restart comes only after the awaited save, so the next host pass reads the saved
        // settings; cancelling the token also stops the host serving this call.
        await _configurationService.UpdateConfigAsync(_config, request.Config.ToStringUtf8(), context.CancellationToken);
        _log.Information("Config was successfully setup");
        _configurationService.Restart();
        return new Empty();
    }

    public override Task<PingResponse> PingAdapter(PingAdapterRequest request, ServerCallContext context)
    {
        // Reports Configure while the current pass runs in configuration mode, and Run otherwise.
        return Task.FromResult(new PingResponse
        {
            Status = _appModeService.ConfigurationMode ? AdapterStatus.Configure : AdapterStatus.Run
        });
    }

    public override Task<Empty> RestartAdapter(RestartAdapterRequest request, ServerCallContext context)
    {
        _log.Information("Received restart request");
        // Only cancels the current token; the loop in App then builds the next host from the
        // settings as they are.
        _configurationService.Restart();
        return Task.FromResult(new Empty());
    }

    public override Task<LogResponse> GetAdapterLog(LogRequest request, ServerCallContext context)
    {
        _log.Information("Received log request");
        // Covers only today's files by the local clock; with no usable LOG_DIR the zip is built
        // from no files.
        var logFile = _logFileService.GetTodayLogZip();
        return Task.FromResult(new LogResponse
        {
            FileName = logFile.FileName,
            Blob = ByteString.CopyFrom(logFile.Blob)
        });
    }

    public override async Task<AdapterMetricsResponse> GetAdapterMetrics(AdapterMetricsRequest request, ServerCallContext context)
    {
        // In configuration mode the registered monitoring service is MonitoringServiceMock, so the
        // metrics returned are its metrics.
        LocalizerHelper.SetCulture(context.RequestHeaders.Get("Accept-Language")?.Value);
        var metrics = await _monitoringService.GetHealthCheckMetricsAsync(context.CancellationToken);
        return new AdapterMetricsResponse
        {
            AdapterId = _configurationService.AdapterId,
            Title = _configurationService.ActualTitle,
            Metrics = ByteString.CopyFromUtf8(JsonConvert.SerializeObject(metrics))
        };
    }
}
