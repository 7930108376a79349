/*
 * Builds a Serilog logger that writes Debug and above to the console and to a rotating log file,
 * tagged with the thread id, the adapter name and a source prefix. Unless isolated, it closes the
 * current global logger first and installs the new one as Log.Logger afterwards. In both cases the
 * new logger is returned.
 */
using Microsoft.Extensions.Configuration;
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Interfaces.Logger;
using Serilog;
using Serilog.Filters;
using Serilog.Sinks.File.Header;

namespace CYRIBEX.TransitAgent.Adapter.Logger
{
    public class LoggerConfiguratorBase : ILoggerConfigurator
    {
        private readonly string _adapterName;

        public LoggerConfiguratorBase(string adapterName = null)
        {
            _adapterName = adapterName;
        }

        public ILogger Configure(IConfigBase config = null, bool isolated = false)
        {

            if (!isolated)
            {
                // Давайте закроем "основной" логгер перед настройкой нового
                Log.CloseAndFlush();
            }

            var appVersion = typeof(App).Assembly.GetName().Version.ToString(3);
            
            // An adapter name "Foo" becomes "[Foo] " to fill {AdapterName} in the templates; with
            // no name the field is empty.
            var source = string.IsNullOrEmpty(_adapterName) ? string.Empty : $"[{_adapterName}] ";
            
            var loggerConfiguration = new LoggerConfiguration()
                  .MinimumLevel.Verbose()
                  .WriteTo.Logger(c => c.MinimumLevel.Debug().WriteTo.Console(
                      outputTemplate: "[{Timestamp} {Level:u3}]: #{ThreadId} {AdapterName}{Prefix}{Message:lj}{NewLine}{Exception}"));

            var logDirPath = config?["LOG_DIR"];
            
            // Without LOG_DIR, the logs go two folders above the assembly's directory.
            if (string.IsNullOrEmpty(logDirPath))
                logDirPath = Path.Combine(Path.GetDirectoryName(typeof(App).Assembly.Location), "../../logs");
            
            // Дополнительный логгер в файл с его ротацией
            var logger = loggerConfiguration.WriteTo.Logger(c => c
                  .MinimumLevel.Debug()
                  .WriteTo.File(Path.Combine(logDirPath, "log.log"),
                  hooks: new HeaderWriter("Version: "+appVersion), // в лог будет добавляться информация о версии
                  outputTemplate: "[{Timestamp} {Level:u3}]: #{ThreadId} {AdapterName}{Prefix}{Message:lj}{NewLine}{Exception}",
                  shared: false,
                  fileSizeLimitBytes: 1024 * 1024 * 128, // 128MB
                  rollingInterval: RollingInterval.Day,
                  rollOnFileSizeLimit: true,
                  retainedFileCountLimit: 31))
                  .Enrich.WithThreadId()
                  .Enrich.FromLogContext()
                  .Enrich.With<PrefixEventEnricher>()
                  .Enrich.WithProperty("AdapterName", source)
                  .Filter.ByExcluding(x => x.Level < Serilog.Events.LogEventLevel.Warning && Matching.FromSource("Microsoft.Hosting.Lifetime")(x))
                  .MinimumLevel.Override("Microsoft.EntityFrameworkCore", Serilog.Events.LogEventLevel.Warning)
                  .MinimumLevel.Override("Microsoft", Serilog.Events.LogEventLevel.Information)
                  .MinimumLevel.Override("System", Serilog.Events.LogEventLevel.Information)
                  .CreateLogger();

            if (!isolated)
            {
                // Устанавливаем "основной" логгер для приложения
                Log.Logger = logger;
            }

            logger.Information("LogPath: {Path}", logDirPath);

            return logger;
        }
    }
}
