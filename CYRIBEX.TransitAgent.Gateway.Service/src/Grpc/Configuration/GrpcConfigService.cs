/*
 * Serves the gateway's configuration gRPC API: it reports and updates the gateway's own settings,
 * and relays config, ping, restart, log and metrics calls to adapters through the config client.
 * Known adapters come from the channel storage service. The route listing and the metrics
 * collection both walk that storage, and adapters update it by reporting their info. Saving
 * gateway config runs a fixed sequence: write the settings, persist the current routes to the
 * database, push the database connection to every adapter, and only then restart. Per-adapter
 * failures during listing, metrics and connection pushes are logged and absorbed, so one
 * unreachable adapter does not fail the whole call.
 */
using System.Globalization;
using Grpc.Core;
using Newtonsoft.Json;
using Google.Protobuf;
using JetBrains.Annotations;
using Google.Protobuf.WellKnownTypes;
using Microsoft.Extensions.Localization;
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Contracts;
using CYRIBEX.TransitAgent.Adapter.Interfaces.Configuration;
using CYRIBEX.TransitAgent.Adapter.Interfaces.Diagnostic;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Common.Interfaces;
using CYRIBEX.TransitAgent.Gateway.Services.Channels;
using CYRIBEX.TransitAgent.Gateway.Services.Grpc.Client;
using CYRIBEX.TransitAgent.Gateway.Database.Entities;
using CYRIBEX.TransitAgent.Gateway.Database.Repositories;
using CYRIBEX.TransitAgent.Localization;
using Serilog;

namespace CYRIBEX.TransitAgent.Gateway.Services.Grpc.Configuration;

/// <inheritdoc />
[UsedImplicitly]
public class GrpcConfigService : GatewayConfigurationService.GatewayConfigurationServiceBase
{
  private readonly IConfigBase _config;
  private readonly IConfigurationService _configurationService;
  private readonly IChannelStorageService _channelStorageService;
  private readonly IGrpcConfigClient _grpcConfigClient;
  private readonly IAppModeService _appModeService;
  private readonly ILogFileService _logFileService;
  private readonly IAppInfoService _appInfoService;
  private readonly IStringLocalizerFactory _localizerFactory;
  private readonly ILogger _log = Log.ForContext<GrpcConfigService>();

  public GrpcConfigService(
    IConfigBase config,
    IConfigurationService configurationService,
    IChannelStorageService channelStorageService,
    IGrpcConfigClient grpcConfigClient,
    IAppModeService appModeService,
    IStringLocalizerFactory localizerFactory,
    ILogFileService logFileService,
    IAppInfoService appInfoService)
  {
    // Every dependency is required; a null one fails construction immediately rather than on the
    // first request.
    _localizerFactory = localizerFactory ?? throw new ArgumentNullException(nameof(localizerFactory));
    _config = config ?? throw new ArgumentNullException(nameof(config));
    _configurationService = configurationService ?? throw new ArgumentNullException(nameof(configurationService));
    _channelStorageService = channelStorageService ?? throw new ArgumentNullException(nameof(channelStorageService));
    _grpcConfigClient = grpcConfigClient ?? throw new ArgumentNullException(nameof(grpcConfigClient));
    _appModeService = appModeService ?? throw new ArgumentNullException(nameof(appModeService));
    _logFileService = logFileService ?? throw new ArgumentNullException(nameof(logFileService));
    _appInfoService = appInfoService ?? throw new ArgumentNullException(nameof(appInfoService));
  }

  /// <summary>
  /// Get config request handler.
  /// </summary>
  public override async Task<GatewayConfigResponse> GetGatewayConfig(
    Empty request,
    ServerCallContext context)
  {
    // A missing Accept-Language header yields null here, and that null is passed on to the
    // localizer helper as is.
    var localization = context.RequestHeaders.Get("Accept-Language")?.Value;
    _log.Information(
      "Received get config request localization: {Localization}, CurrentCulture {CurrentCulture}, CurrentUICulture {CurrentUICulture}",
      localization,
      CultureInfo.CurrentCulture.ToString(),
      CultureInfo.CurrentUICulture.ToString());
    // The culture is set before the controls and templates are built, so both use the caller's
    // language.
    var localizer = LocalizerHelper.SetCultureAndGetLocalizer(localization, _localizerFactory);
    var configControls = await _configurationService.GetConfigControls(_config, localizer, context.CancellationToken);
    var templates = _configurationService.GetTemplates(localizer);
    // The status reflects the mode at call time: Configure while in configuration mode, otherwise
    // Run.
    var appMode = _appModeService.ConfigurationMode ? AdapterStatus.Configure : AdapterStatus.Run;
    var response = new GatewayConfigResponse
    {
      Title = _configurationService.ActualTitle,
      Config = ByteString.CopyFromUtf8(configControls),
      Status = appMode,
      Version = _appInfoService.Version
    };
    response.Templates.AddRange(templates);
    // Routes are fetched last, and each adapter is queried live, so one slow adapter delays the
    // whole response until its calls finish or the request is cancelled.
    var routes = await GetRoutesAsync(context.CancellationToken);
    response.Routes.AddRange(routes);
    return response;
  }

  /// <summary>
  /// Set config request handler.
  /// </summary>
  public override async Task<Empty> SetGatewayConfig(
    ConfigRequest request,
    ServerCallContext context)
  {
    _log.Information("Received set config request");

    // The flag lets the finally block restart only after a fully successful save; any exception
    // clears it and is rethrown unchanged to the caller.
    var success = true;
    var config = request.Config.ToStringUtf8();
    try
    {
      await _configurationService.UpdateConfigAsync(_config, config);
      // Routes are read after the config update, and the same array feeds both the database save
      // and the adapter push.
      var routes = _channelStorageService.GetRoutes();
      await SaveRoutesToDbAsync(routes, context.CancellationToken);
      // Failures when sending to individual adapters are logged inside this call and do not
      // prevent the restart.
      await UpdateAdaptersAsync(routes, context.CancellationToken);
      _log.Information("Config was successfully setup");
    }
    catch (Exception)
    {
      success = false;
      throw;
    }
    finally
    {
      if (success)
      {
        // The restart runs only after the database and the adapters have been updated, never
        // before.
        _configurationService.Restart();
      }
    }

    return new Empty();
  }

  /// <summary>
  /// Ping gateway request handler.
  /// </summary>
  public override Task<PingResponse> PingGateway(Empty request, ServerCallContext context)
  {
    _log.Information("Received ping request");
    var appMode = _appModeService.ConfigurationMode ? AdapterStatus.Configure : AdapterStatus.Run;
    return Task.FromResult(new PingResponse { Status = appMode });
  }

  /// <summary>
  /// Restart gateway request handler.
  /// </summary>
  public override Task<Empty> RestartGateway(Empty request, ServerCallContext context)
  {
    _log.Information("Received restart request");
    // This restarts directly, with no config write or route save beforehand.
    _configurationService.Restart();

    return Task.FromResult(new Empty());
  }

  /// <summary>
  /// Log gateway request handler.
  /// </summary>
  public override Task<LogResponse> GetGatewayLog(Empty request, ServerCallContext context)
  {
    _log.Information("Received log request");
    // Only today's log is returned, packed as a zip whose name and bytes are copied into the
    // response.
    var logFile = _logFileService.GetTodayLogZip();
    return Task.FromResult(
      new LogResponse
      {
        FileName = logFile.FileName,
        Blob = ByteString.CopyFrom(logFile.Blob)
      });
  }

  /// <summary>
  /// Send adapter info to gateway request handler.
  /// </summary>
  public override async Task<Empty> SendAdapterInfoToGateway(
    AdapterInfo request,
    ServerCallContext context)
  {
    var localization = context.RequestHeaders.Get("Accept-Language")?.Value;
    _log.Information(
      "Received adapter info request from adapter, adapter id #{AdapterId}, title {Title}, title (en) {EnTitle}, localization: {Localization}, CurrentCulture {CurrentCulture}, CurrentUICulture {CurrentUICulture}",
      request.AdapterId,
      request.Title,
      request.EnTitle,
      localization,
      CultureInfo.CurrentCulture.ToString(),
      CultureInfo.CurrentUICulture.ToString());
    // The culture is set from the header before the route entity is mapped and stored.
    LocalizerHelper.SetCulture(localization);
    var entity = RouteEntity.Map(request);
    // The reported adapter is stored as a route in the channel storage, which the route listing,
    // the metrics and the config save all read from.
    await _channelStorageService.AddOrUpdateAsync(entity, context.CancellationToken);
    _log.Information("Adapter info request was successfully processed, adapter id #{AdapterId}", request.AdapterId);
    return new Empty();
  }

  /// <summary>
  /// Set adapter config request handler.
  /// </summary>
  public override async Task<Empty> SetAdapterConfig(
    ConfigRequest request,
    ServerCallContext context)
  {
    _log.Information("Received set adapter config request, adapter id #{AdapterId}", request.AdapterId);
    // The payload must be a flat JSON object of string values, e.g. {"A":"1"}. The gateway's
    // connection string is then set under DB_CONNECTION_STRING, replacing any value the caller
    // sent, which gives {"A":"1","DB_CONNECTION_STRING":...}.
    var adapterConfig = JsonConvert.DeserializeObject<Dictionary<string, string>>(request.Config.ToStringUtf8());
    adapterConfig["DB_CONNECTION_STRING"] = _config.GetConnectionString();
    // The request object is modified in place and forwarded, keeping its adapter id.
    request.Config = ByteString.CopyFromUtf8(JsonConvert.SerializeObject(adapterConfig));

    await _grpcConfigClient.SetAdapterConfigAsync(request, context.CancellationToken);
    return new Empty();
  }

  /// <summary>
  /// Ping adapter request handler.
  /// </summary>
  public override async Task<PingResponse> PingAdapter(
    PingAdapterRequest request,
    ServerCallContext context)
  {
    _log.Information("Ping adapter request, adapter id #{AdapterId}", request.AdapterId);
    // Errors from the adapter call are not caught here and reach the caller.
    return await _grpcConfigClient.PingAdapterAsync(request, context.CancellationToken);
  }

  /// <summary>
  /// Restart adapter request handler.
  /// </summary>
  public override async Task<Empty> RestartAdapter(
    RestartAdapterRequest request,
    ServerCallContext context)
  {
    _log.Information("Restart adapter request, adapter id #{AdapterId}", request.AdapterId);
    await _grpcConfigClient.RestartAdapterAsync(request, context.CancellationToken);
    return new Empty();
  }

  /// <summary>
  /// Get adapter log request handler.
  /// </summary>
  public override async Task<LogResponse> GetAdapterLog(
    LogRequest request,
    ServerCallContext context)
  {
    _log.Information("Received adapter log request, adapter id #{AdapterId}", request.AdapterId);
    return await _grpcConfigClient.GetAdapterLogAsync(request, context.CancellationToken);
  }

  /// <summary>
  /// Get gateway version request handler.
  /// </summary>
  public override async Task<VersionResponse> GetGatewayVersion(
    Empty request,
    ServerCallContext context)
  {
    _log.Information("Received get version request");
    var version = _appInfoService.Version;
    return await Task.FromResult(new VersionResponse { Version = version });
  }

  /// <summary>
  /// Get gateway metrics request handler.
  /// </summary>
  public override async Task<GatewayMetricsResponse> GetGatewayMetrics(
    Empty request,
    ServerCallContext context)
  {
    _log.Information("Received get metrics request");
    var adaptersMetrics = await GetMetricsAsync(context.CancellationToken);
    return new GatewayMetricsResponse
    {
      Metrics = ByteString.CopyFromUtf8(JsonConvert.SerializeObject(adaptersMetrics))
    };
  }

  /// <summary>
  /// Removes the adapter from channel storage and from the route table; the entity passed to
  /// RemoveRange is built from an AdapterInfo holding only the adapter id.
  /// </summary>
  public override async Task<Empty> RemoveAdapterConfig(
    AdapterConfigRequest request,
    ServerCallContext context)
  {
    _channelStorageService.Remove(request.AdapterId);
    var entity = RouteEntity.Map(new AdapterInfo() { AdapterId = request.AdapterId });
    // A fresh unit of work is created per call from the current connection string and is disposed
    // when the method ends.
    using var unitOfWork = new UnitOfWork(_config.GetConnectionString());
    unitOfWork.RouteRepository.RemoveRange(new[] { entity });
    await unitOfWork.SaveAsync();
    _log.Information("Adapter info request was successfully processed, adapter id #{AdapterId}", request.AdapterId);
    return new Empty();
  }

  /// <summary>
  /// Queries all routes concurrently. Since GetRouteAsync catches its own errors, the combined task
  /// yields one AdapterRoute per stored route, in storage order.
  /// </summary>
  private Task<AdapterRoute[]> GetRoutesAsync(CancellationToken cancellationToken = default) =>
    Task.WhenAll(_channelStorageService
      .GetRoutes()
      .Select(currentRoute => GetRouteAsync(currentRoute, cancellationToken)));

  private async Task<AdapterRoute> GetRouteAsync(
    RouteEntity currentRoute,
    CancellationToken cancellationToken)
  {
    var route = new AdapterRoute
    {
      AdapterId = currentRoute.AdapterId,
      Title = currentRoute.ActualTitle
    };
    try
    {
      var configRequest = new AdapterConfigRequest { AdapterId = currentRoute.AdapterId };
      var pingRequest = new PingAdapterRequest { AdapterId = currentRoute.AdapterId };
      // Config and ping run in parallel and are awaited together. If either fails, nothing is
      // copied: the route keeps only its id and title and is marked Failure.
      var configTask = _grpcConfigClient.GetAdapterConfigAsync(configRequest, cancellationToken);
      var statusTask = _grpcConfigClient.PingAdapterAsync(pingRequest, cancellationToken);
      await Task.WhenAll(new Task[] { configTask, statusTask });
      // Both tasks have completed by this point; awaiting them just unwraps their results.
      var config = await configTask;
      route.Config = config.Config;
      route.Templates.AddRange(config.Templates);
      route.Version = config.Version;
      var pingResponse = await statusTask;
      route.Status = pingResponse.Status;
    }
    catch (Exception e)
    {
      // The error is logged at Information level and not rethrown, so the listing still includes
      // this adapter.
      _log.Information(
        e,
        "Error during adapter config request, adapter id: {AdapterId}, address: {Address}",
        currentRoute.AdapterId,
        currentRoute.Address);
      route.Status = AdapterStatus.Failure;
    }

    return route;
  }

  private async Task<Dictionary<string, HealthCheckMetricContract[]>> GetMetricsAsync(
    CancellationToken cancellationToken = default)
  {
    // Unlike the route listing, adapters are queried one after another, keyed by route title. A
    // failing adapter is left out. A later route whose title is already a key makes Add throw,
    // which is logged, so only the first such route is kept.
    var result = new Dictionary<string, HealthCheckMetricContract[]>();
    var routes = _channelStorageService.GetRoutes();
    foreach (var currentRoute in routes)
    {
      try
      {
        var request = new AdapterMetricsRequest { AdapterId = currentRoute.AdapterId };
        var response = await _grpcConfigClient.GetAdapterMetricsAsync(request, cancellationToken);
        // The metrics bytes must be a UTF-8 JSON array of metric contracts; a parse error skips
        // that adapter just like a failed call.
        var metrics = JsonConvert.DeserializeObject<HealthCheckMetricContract[]>(response.Metrics.ToStringUtf8());
        result.Add(currentRoute.Title, metrics);
      }
      catch (Exception e)
      {
        _log.Information(
          e,
          "Error during adapter metrics request, adapter id: {AdapterId}, address: {Address}",
          currentRoute.AdapterId,
          currentRoute.Address);
      }
    }

    return result;
  }

  private async Task SaveRoutesToDbAsync(RouteEntity[] routes, CancellationToken cancellationToken = default)
  {
    using var unitOfWork = new UnitOfWork(_config.GetConnectionString());
    // All stored routes are loaded once and matched in memory by adapter id.
    var currentRoutes = await unitOfWork.RouteRepository.GetEntitiesAsync(cancellationToken: cancellationToken);

    foreach (var route in routes)
    {
      var currentRoute = currentRoutes.FirstOrDefault(r => r.AdapterId == route.AdapterId);
      // A route not yet stored is added with the current UTC time as its update date.
      if (currentRoute is null)
      {
        route.UpdateDateUtc = DateTime.UtcNow;
        await unitOfWork.RouteRepository.AddAsync(route, cancellationToken);
      }
      else if (!currentRoute.Equals(route))
      {
        // An existing route that differs by Equals gets its address, titles and ports copied over
        // and a new UTC update date. Equal routes are left alone, and stored routes missing from
        // the list are never removed.
        currentRoute.Address = route.Address;
        currentRoute.Title = route.Title;
        currentRoute.EnTitle = route.EnTitle;
        currentRoute.Address = route.Address;
        currentRoute.ConfigurationPort = route.ConfigurationPort;
        currentRoute.ExchangePort = route.ExchangePort;
        currentRoute.UpdateDateUtc = DateTime.UtcNow;
      }
    }

    // A single save at the end writes every addition and change together.
    await unitOfWork.SaveAsync(cancellationToken);
  }

  private async Task UpdateAdaptersAsync(RouteEntity[] routes, CancellationToken cancellationToken = default)
  {
    // Without a configured connection string no adapter is contacted; otherwise every route
    // receives the same payload, one adapter at a time.
    if (TryGetDbConfigForAdapters(out var config))
    {
      foreach (var route in routes)
      {
        await SendDbConfigToAdapterAsync(route.AdapterId, config, cancellationToken);
      }
    }
  }

  private bool TryGetDbConfigForAdapters(out ByteString? dbConfig)
  {
    dbConfig = null;

    // The check reads the raw setting, while the payload uses GetConnectionString(); a
    // whitespace-only value counts as absent.
    if (string.IsNullOrWhiteSpace(_config["DB_CONNECTION_STRING"]))
    {
      return false;
    }

    var adapterConfig = new Dictionary<string, string>
    {
      ["DB_CONNECTION_STRING"] = _config.GetConnectionString()
    };
    // The payload is a JSON object with the single key DB_CONNECTION_STRING, the same key
    // SetAdapterConfig forces into forwarded configs.
    dbConfig = ByteString.CopyFromUtf8(JsonConvert.SerializeObject(adapterConfig));
    return true;
  }

  private async Task SendDbConfigToAdapterAsync(
    int adapterId,
    ByteString config,
    CancellationToken cancellationToken = default)
  {
    var request = new ConfigRequest { AdapterId = adapterId, Config = config };
    // Errors are logged and swallowed, so one unreachable adapter does not stop the remaining ones
    // or the restart that follows.
    try
    {
      await _grpcConfigClient.SetAdapterConfigAsync(request, cancellationToken);
    }
    catch (Exception e)
    {
      _log.Information(e, "Error during adapter config update, adapter id: {AdapterId}", adapterId);
    }
  }
}
