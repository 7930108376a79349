/*
 * Runs an adapter host in a loop: it parses the command line, loads the settings file, configures
 * logging, prepares the database, then builds and runs a Kestrel web application serving gRPC
 * until the configuration service's token is cancelled or the host stops. Each pass builds a fresh
 * WebApplication from the same ConfigBase and CertificateService, so settings changed during one
 * run are used by the next. A cancelled token sends control back round the loop, while any other
 * stop ends the program with exit code 0. Configuration mode, chosen when the database cannot be
 * used or GRPC_PORT is blank, leaves out the program's own services and request endpoints.
 */
using CommandLine;
using CYRIBEX.TransitAgent.Adapter.CommandLine;
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using CYRIBEX.TransitAgent.Adapter.Extensions;
using CYRIBEX.TransitAgent.Adapter.Helpers;
using CYRIBEX.TransitAgent.Adapter.Interfaces;
using CYRIBEX.TransitAgent.Adapter.Interfaces.Configuration;
using CYRIBEX.TransitAgent.Adapter.Interfaces.Diagnostic;
using CYRIBEX.TransitAgent.Adapter.Interfaces.Grpc;
using CYRIBEX.TransitAgent.Adapter.Interfaces.SSL;
using CYRIBEX.TransitAgent.Adapter.Logger;
using CYRIBEX.TransitAgent.Adapter.Services;
using CYRIBEX.TransitAgent.Adapter.Services.Configuration;
using CYRIBEX.TransitAgent.Adapter.Services.Diagnostic;
using CYRIBEX.TransitAgent.Adapter.Services.Grpc;
using CYRIBEX.TransitAgent.Adapter.Services.Localization;
using CYRIBEX.TransitAgent.Adapter.Services.Monitoring;
using CYRIBEX.TransitAgent.Adapter.Services.SSL;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using Serilog;

namespace CYRIBEX.TransitAgent.Adapter
{
    /// <summary>
    /// Host of an adapter program: reads the command line and settings, sets up the log and the database, and runs
    /// the gRPC services on Kestrel until the process stops; IConfigurationService.Restart() runs it anew with the
    /// settings as they are then.
    /// </summary>
    public static class App
    {
        /// <summary>
        /// Returns the process exit code: 1 when the arguments do not parse or a pass throws, 0
        /// when the host stops without a restart request.
        /// </summary>
        public static async Task<int> RunAsync(IAdapterFactory factory, string[] args)
        {
            ArgumentNullException.ThrowIfNull(factory);

            // Any parse error ends the program before settings are read; with the default parser
            // this also covers a help or version request.
            var options = Parser.Default.ParseArguments<CommandLineOptions>(args);
            if (options.Errors.Any())
            {
                return 1;
            }

            // The factory supplies the parts that differ by program: the configuration service,
            // the logger name, the unit-of-work factory and the service and endpoint hooks used in
            // Build.
            var applicationArgs = factory.CreateArgs();
            var configurationService = applicationArgs.ConfigurationService;
            // With no config path on the command line, the file is config/config.json under
            // ConfigBase.InstallDir; the directory of the resolved path is also where
            // CertificateService looks.
            var configPath = Path.GetFullPath(string.IsNullOrEmpty(options.Value.ConfigPath)
                ? Path.Combine(ConfigBase.InstallDir, "config/config.json")
                : options.Value.ConfigPath);
            // Created once, outside the loop, so every restarted host shares the settings object
            // that the previous run updated.
            var config = new ConfigBase(configPath, configurationService.EncryptedKeys);
            var certificates = new CertificateService(Path.GetDirectoryName(configPath)!);

            try
            {
                while (true)
                {
                    // The logger is configured again on every pass, so log settings changed
                    // through the terminal apply after a restart.
                    new LoggerConfiguratorBase(applicationArgs.LoggerName).Configure(config);
                    Log.Information("Starting {Title}, adapter id #{AdapterId}", configurationService.Title, factory.AdapterId);

                    // The token is taken before the host starts; Restart replaces the source
                    // behind it, so this token belongs to this run and the next pass gets a fresh
                    // one.
                    var token = configurationService.GetToken();
                    // The database is initialized before Build, so settings read from its table
                    // are in config before Kestrel is set up. Example: a usable database and
                    // GRPC_PORT "5001" give false; a failed migration or a blank GRPC_PORT give
                    // true.
                    var configurationMode = !await InitializeDatabaseAsync(config, applicationArgs)
                        || string.IsNullOrWhiteSpace(config[DefaultConfigKeys.GRPC_PORT]);
                    var app = Build(config, certificates, applicationArgs, configurationMode);
                    // RunAsync returns when the token is cancelled or the host shuts down; the app
                    // is disposed before the next pass builds a new one on the same ports.
                    await app.RunAsync(token);
                    await app.DisposeAsync();

                    // An uncancelled token means the host stopped for another reason, such as a
                    // shutdown signal, so the program exits normally.
                    if (!token.IsCancellationRequested)
                    {
                        return 0;
                    }

                    Log.Information("Restarting");
                }
            }
            catch (Exception ex)
            {
                // Any exception from a pass, including one from building or starting the host,
                // ends the loop with exit code 1.
                Log.Fatal(ex, "Adapter stopped with an error");
                return 1;
            }
            finally
            {
                // Flushes the log on every exit from the loop, normal or failed.
                await Log.CloseAndFlushAsync();
            }
        }

        /// <summary>
        /// Migrates the database, stores the settings read from the file that are not file keys and not yet in it, and
        /// reads the settings kept in it; false when no database is configured or it cannot be used, which keeps the
        /// adapter in configuration mode.
        /// </summary>
        public static async Task<bool> InitializeDatabaseAsync(IConfigBase config, ApplicationServiceArgs applicationArgs)
        {
            // A program without a configuration database counts as ready, so it never falls into
            // configuration mode for lack of a connection string.
            if (applicationArgs.ConfigUnitOfWorkFactory == null)
            {
                return true;
            }

            if (string.IsNullOrWhiteSpace(config.GetConnectionString()))
            {
                Log.Information("No database is configured, starting in configuration mode");
                return false;
            }

            try
            {
                await DbHelper.ExecuteAsync(config, applicationArgs.ConfigUnitOfWorkFactory, async unitOfWork =>
                {
                    // The stored rows are read untracked into a key-to-value map; a duplicate key
                    // in the table makes ToDictionary throw, and the catch below turns that into
                    // configuration mode.
                    var properties = (await unitOfWork.ConfigRepository.GetEntitiesAsync(asNoTracking: true))
                        .ToDictionary(p => p.Key!, p => p.Value!);
                    // Settings of the file beyond the file keys are kept in the table from the first start on, since
                    // the file is rewritten to the file keys; what the table holds stays as it is.
                    foreach (var pair in config.GetDbConfig().Where(pair => !properties.ContainsKey(pair.Key)))
                    {
                        await unitOfWork.ConfigRepository.AddAsync(ConfigPropertyEntity.Map(pair));
                    }

                    await unitOfWork.SaveAsync();
                    // The map was read before the inserts, so only rows already in the table are
                    // applied to config; newly added rows came from config itself.
                    config.UpdateFromDb(properties);
                });
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Database is not available, starting in configuration mode");
                return false;
            }
        }

        /// <summary>
        /// Builds a web application for one pass without starting it; the registrations and the
        /// mapped endpoints must agree on the mode.
        /// </summary>
        private static WebApplication Build(IConfigBase config, ICertificateService certificates,
            ApplicationServiceArgs applicationArgs, bool configurationMode)
        {
            var builder = WebApplication.CreateBuilder();
            // Routes the host's logging into the Serilog logger configured in RunAsync.
            builder.Host.UseSerilog();
            // Kestrel endpoints come from the settings and certificates; configurationMode is
            // passed so the listener setup can depend on it.
            builder.WebHost.ConfigureKestrel(options => options.Setup(config, certificates, configurationMode));

            var services = builder.Services;
            services.AddGrpc();
            services.AddLocalization();
            // The same ConfigBase and certificate instances as in RunAsync are registered, so a
            // service that changes settings changes the object the next pass reuses.
            services.AddSingleton(config);
            services.AddSingleton(applicationArgs.ConfigurationService);
            services.AddSingleton<IAppModeService>(new AppModeService(configurationMode));
            services.AddSingleton(certificates);
            services.AddSingleton<ILogFileService, LogFileService>();
            services.AddSingleton<IGrpcAdapterClient, GrpcAdapterClientBase>();
            services.AddHostedService<HostedAdapterIdentificationServiceBase>();

            if (configurationMode)
            {
                services.AddSingleton<IMonitoringServiceBase, MonitoringServiceMock>();
            }
            else
            {
                // The program's registrations run before TryAddSingleton, so a program that
                // registers its own IMonitoringServiceBase keeps it, and MonitoringServiceBase is
                // only the fallback.
                applicationArgs.ConfigureServices?.Invoke(services, config);
                services.TryAddSingleton<IMonitoringServiceBase, MonitoringServiceBase>();
            }

            var app = builder.Build();
            app.UseRequestLocalization(LocalizationOptions.Options);
            // Mapped in both modes, so the gateway can always read and change settings, ping and
            // restart the adapter.
            app.MapGrpcService<AdapterConfigurationGrpcService>();
            if (!configurationMode)
            {
                app.MapGrpcService<AdapterRequestGrpcService>();
                applicationArgs.MapGrpcServices?.Invoke(app);
            }

            return app;
        }
    }
}
