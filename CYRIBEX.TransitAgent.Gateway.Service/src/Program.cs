/*
 * Runs the gateway as a restartable loop. Main builds the settings, certificate service and
 * database arguments once; then, on each pass, it reconfigures logging, prepares the database,
 * builds a host with Build and runs it until it stops. If the configuration service's token was
 * cancelled, the loop starts another pass with the current settings; any other stop exits with 0.
 * Build chooses between full mode and configuration mode, and SetupKestrel sets up the TLS
 * listener and the client-certificate check.
 */
using System.Globalization;
using CommandLine;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.AspNetCore.Server.Kestrel.Https;
using CYRIBEX.TransitAgent.Adapter;
using CYRIBEX.TransitAgent.Adapter.CommandLine;
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Interfaces.Configuration;
using CYRIBEX.TransitAgent.Adapter.Interfaces.Diagnostic;
using CYRIBEX.TransitAgent.Adapter.Interfaces.SSL;
using CYRIBEX.TransitAgent.Adapter.Logger;
using CYRIBEX.TransitAgent.Adapter.Services;
using CYRIBEX.TransitAgent.Adapter.Services.Configuration;
using CYRIBEX.TransitAgent.Adapter.Services.Diagnostic;
using CYRIBEX.TransitAgent.Adapter.Services.Localization;
using CYRIBEX.TransitAgent.Adapter.Services.Monitoring;
using CYRIBEX.TransitAgent.Adapter.Services.SSL;
using CYRIBEX.TransitAgent.Common.Interfaces;
using CYRIBEX.TransitAgent.Gateway.Database.Repositories;
using CYRIBEX.TransitAgent.Gateway.Services.AppInfo;
using CYRIBEX.TransitAgent.Gateway.Services.Channels;
using CYRIBEX.TransitAgent.Gateway.Services.Configuration;
using CYRIBEX.TransitAgent.Gateway.Services.Grpc.Client;
using CYRIBEX.TransitAgent.Gateway.Services.Grpc.Configuration;
using CYRIBEX.TransitAgent.Gateway.Services.Grpc.Message;
using CYRIBEX.TransitAgent.Gateway.Services.Grpc.Request;
using CYRIBEX.TransitAgent.Gateway.Services.Message;
using CYRIBEX.TransitAgent.Gateway.Services.Queue;
using Serilog;

namespace CYRIBEX.TransitAgent.Gateway.Services;

/// <summary>
/// Шлюз: reads the command line (-p config.json) and settings, sets up the log and the database, and serves the
/// gRPC services to the terminal and the adapters on GATEWAY_PORT until the process stops;
/// IConfigurationService.Restart() runs it anew with the settings as they are then.
/// </summary>
public static class Program
{
    public static async Task<int> Main(string[] args)
    {
        var options = Parser.Default.ParseArguments<CommandLineOptions>(args);
        // Invalid arguments end the process with exit code 1 before anything else is set up.
        if (options.Errors.Any())
        {
            return 1;
        }

        var configurationService = new GatewayConfigService();
        // Without a -p value the file is config/config.json under the install directory.
        // GetFullPath makes the result absolute, so the certificate directory derived from it
        // below is absolute too.
        var configPath = Path.GetFullPath(string.IsNullOrEmpty(options.Value.ConfigPath)
            ? Path.Combine(ConfigBase.InstallDir, "config/config.json")
            : options.Value.ConfigPath);
        var config = new ConfigBase(configPath, configurationService.EncryptedKeys);
        var certificates = new CertificateService(Path.GetDirectoryName(configPath)!);
        // The factory creates a new UnitOfWork from the settings' connection string on every call,
        // so a pass after the connection string has changed reaches the new database.
        var applicationArgs = new ApplicationServiceArgs
        {
            ConfigurationService = configurationService,
            ConfigUnitOfWorkFactory = c => new UnitOfWork(c.GetConnectionString())
        };

        try
        {
            while (true)
            {
                // Logging is reconfigured on every pass, so log settings changed before a restart
                // take effect.
                new LoggerConfiguratorBase("Gateway").Configure(config);
                Log.Information("Starting gateway");

                // A token is fetched for each run, and the check below reads this same token after
                // the host stops.
                var token = configurationService.GetToken();
                // When database initialisation returns false, this pass runs in configuration
                // mode.
                var configurationMode = !await App.InitializeDatabaseAsync(config, applicationArgs);
                var app = Build(config, certificates, configurationService, configurationMode);
                await app.RunAsync(token);
                await app.DisposeAsync();

                // If the token was not cancelled, the host stopped for some other reason, so the
                // process exits with 0 instead of restarting.
                if (!token.IsCancellationRequested)
                {
                    return 0;
                }

                Log.Information("Restarting");
            }
        }
        catch (Exception ex)
        {
            // Any exception ends here with exit code 1, including a missing or non-numeric
            // GATEWAY_PORT from SetupKestrel; the finally block flushes the log in every case.
            Log.Fatal(ex, "Gateway stopped with an error");
            return 1;
        }
        finally
        {
            await Log.CloseAndFlushAsync();
        }
    }

    /// <summary>
    /// The host of one run. Without a database (configuration mode) the gateway only keeps routes in memory and
    /// neither loads channels nor sends stored messages.
    /// </summary>
    public static WebApplication Build(IConfigBase config, ICertificateService certificates,
        IConfigurationService configurationService, bool configurationMode)
    {
        var builder = WebApplication.CreateBuilder();
        builder.Host.UseSerilog();
        builder.WebHost.ConfigureKestrel(options => SetupKestrel(options, config, certificates));

        var services = builder.Services;
        services.AddGrpc();
        services.AddLocalization();
        services.AddSingleton(config);
        services.AddSingleton(configurationService);
        services.AddSingleton<IAppModeService>(new AppModeService(configurationMode));
        services.AddSingleton(certificates);
        services.AddSingleton<ILogFileService, LogFileService>();
        services.AddSingleton<IAppInfoService, AppInfoService>();
        services.AddSingleton<IUnitOfWorkFactory, UnitOfWorkFactory>();
        services.AddSingleton<IChannelFactory, ChannelFactory>();
        services.AddSingleton<IChannelStorageService, ChannelStorageService>();
        services.AddSingleton<ISendQueueService, SendQueueService>();
        services.AddSingleton<IMessageStorageService, MessageStorageService>();
        services.AddSingleton<IMonitoringServiceBase, MonitoringService>();
        services.AddScoped<IGrpcConfigClient, GrpcConfigClient>();
        services.AddScoped<IGrpcMessageClient, GrpcMessageClient>();
        services.AddScoped<IGrpcRequestClient, GrpcRequestClient>();
        // HostedChannelStorageService and HostedSendService are registered only outside
        // configuration mode, so a configuration-mode pass never runs them.
        if (!configurationMode)
        {
            services.AddHostedService<HostedChannelStorageService>();
            services.AddHostedService<HostedSendService>();
        }

        var app = builder.Build();
        // Request localisation is registered before the services are mapped, so each call runs
        // under the caller's culture, which RouteEntity.ActualTitle reads.
        app.UseRequestLocalization(LocalizationOptions.Options);
        app.MapGrpcService<GrpcConfigService>();
        app.MapGrpcService<GrpcMessageService>();
        app.MapGrpcService<GrpcRequestService>();
        return app;
    }

    /// <summary>
    /// HTTP/2 over TLS on GATEWAY_PORT (localhost); a client certificate is required and accepted by its serial
    /// number in AllowedClientCertificates.
    /// </summary>
    private static void SetupKestrel(KestrelServerOptions options, IConfigBase config, ICertificateService certificates)
    {
        // null removes Kestrel's request body size limit.
        options.Limits.MaxRequestBodySize = null;
        options.ConfigureHttpsDefaults(c =>
        {
            c.ClientCertificateMode = ClientCertificateMode.RequireCertificate;
            // A client certificate is accepted when its serial number matches any entry in
            // AllowedClientCertificates, ignoring case, so 0A1B matches 0a1b. If the list is
            // empty, every client is refused.
            c.ClientCertificateValidation = (certificate, _, _) => certificates.AllowedClientCertificates.Any(sn =>
                string.Equals(certificate.GetSerialNumberString(), sn, StringComparison.InvariantCultureIgnoreCase));
        });

        // A blank or missing port throws here, before int.Parse sees it; a non-numeric value still
        // throws a FormatException from the parse.
        if (string.IsNullOrWhiteSpace(config[DefaultConfigKeys.GATEWAY_PORT]))
        {
            throw new InvalidOperationException("Порт шлюза (GATEWAY_PORT) является обязательным");
        }

        var port = int.Parse(config[DefaultConfigKeys.GATEWAY_PORT]!, CultureInfo.InvariantCulture);
        // Listens only on the loopback interface, with HTTP/2 (which gRPC needs) and the service's
        // own certificate for TLS.
        options.ListenLocalhost(port, listenOptions =>
        {
            listenOptions.Protocols = HttpProtocols.Http2;
            listenOptions.UseHttps(certificates.Certificate);
        });
        Log.Information("Now listening on: {Address}", $"https://localhost:{port}");
    }
}
