/*
 * Collects a monitoring snapshot for this adapter: process CPU and working set, total database
 * size, message queue length, version and title. Each probe catches and logs its own exceptions
 * and returns 0 on failure, so one failing source does not stop the snapshot. Database probes open
 * their own DI scope, so the service can live longer than the scoped unit of work. All probes are
 * virtual so subclasses can replace them.
 */
using Microsoft.Extensions.DependencyInjection;
using CYRIBEX.TransitAgent.Adapter.Database;
using CYRIBEX.TransitAgent.Adapter.Interfaces.Configuration;
using Serilog;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CYRIBEX.TransitAgent.Adapter.Services.Monitoring;

public class MonitoringServiceBase : IMonitoringServiceBase
{
    protected readonly IServiceScopeFactory _scopeFactory;
    protected readonly IConfigurationService _configurationService;

    /// <summary>
    /// Returned by the CPU and RAM probes when they fail, so 0 can mean either "no load" or
    /// "unknown".
    /// </summary>
    protected const int UNKNOWN_VALUE = 0;

    public MonitoringServiceBase(
        IServiceScopeFactory scopeFactory,
        IConfigurationService configurationService)
    {
        _scopeFactory = scopeFactory;
        _configurationService = configurationService;
    }

    public virtual async Task<MonitoringInfoContract> GetCurrentAdapterMonitoringInfoAsync(CancellationToken cancellationToken)
    {
        return new MonitoringInfoContract
        {
            DateTime = DateTime.Now,
            Version = typeof(App).Assembly.GetName().Version.ToString(3),
            DbSize = await GetDbSizeAsync(cancellationToken),
            CpuUsage = await GetCpuUsageAsync(cancellationToken),
            RamUsage = GetRAMUsage(),
            MonitoringSource = _configurationService.Title,
            QueueSize = await GetQueueSizeAsync(cancellationToken)
        };
    }

    /// <summary>
    /// The base reports no health metrics; subclasses override this to add them.
    /// </summary>
    public virtual Task<Adapter.Contracts.HealthCheckMetricContract[]> GetHealthCheckMetricsAsync(CancellationToken cancellationToken)
    {
        return Task.FromResult(Array.Empty<Adapter.Contracts.HealthCheckMetricContract>());
    }

    protected virtual async Task<int> GetQueueSizeAsync(CancellationToken cancellationToken)
    {
        int queueSize = 0;
        try
        {
            using var scope = _scopeFactory.CreateScope();
            var unitOfWork = scope.ServiceProvider.GetRequiredService<ICommandsUnitOfWork>();
            queueSize = await unitOfWork.GetMessagesQueueSizeAsync(cancellationToken);
        }
        catch (Exception e)
        {
            // The error is only logged; the caller receives 0 as the queue size.
            Log.Error(e, e.Message);
        }
        return queueSize;
    }

    protected virtual async Task<int> GetDbSizeAsync(CancellationToken cancellationToken)
    {
        int dbSize = 0;
        try
        {
            using var scope = _scopeFactory.CreateScope();
            var unitOfWork = scope.ServiceProvider.GetRequiredService<ICommandsUnitOfWork>();
            // The query sums per-database sizes in megabytes across the PostgreSQL server,
            // dividing each one before summing. For example, databases of 1.5 MB and 10 MB count
            // as 1 + 10 = 11.
            dbSize = await unitOfWork.ExecuteSqlAsync("SELECT SUM (db_size) FROM (SELECT pg_database_size(pg_database.datname)/1024/1024 as db_size FROM pg_database) as size;", cancellationToken);
        }
        catch (Exception e)
        {
            Log.Error(e, e.Message);
        }
        return dbSize;
    }

    protected virtual async Task<int> GetCpuUsageAsync(CancellationToken cancellationToken)
    {
        var result = UNKNOWN_VALUE;
        try
        {
            var currentProcess = Process.GetCurrentProcess();
            currentProcess.Refresh();
            var processorCategory = PerformanceCounterCategory.GetCategories().FirstOrDefault(c => c.CategoryName == "Processor");
            // When no "Processor" category is found, the other category and counter names are used
            // instead.
            using var pcProc = processorCategory == null
                ? new PerformanceCounter("Процесс", "% загруженности процессора", currentProcess.ProcessName, true)
                : new PerformanceCounter("Process", "% Processor Time", currentProcess.ProcessName, true);
            // The first NextValue call only sets a baseline, so a second reading is taken one
            // second later. The cancellation token can end that wait, which is then logged and
            // returns 0.
            pcProc.NextValue();
            await Task.Delay(1000, cancellationToken);
            // The counter is summed across cores, so it is divided by the core count. For example,
            // 200 on a 4-core machine becomes 50, and the fraction is truncated.
            result = (int)(pcProc.NextValue() / Environment.ProcessorCount);
        }
        catch (Exception e)
        {
            Log.Error(e, e.Message);
        }

        return result;
    }

    protected virtual int GetRAMUsage()
    {
        var result = UNKNOWN_VALUE;
        try
        {
            var currentProcess = Process.GetCurrentProcess();
            currentProcess.Refresh();
            // Bytes are converted to whole megabytes, for example 536,870,912 bytes becomes 512.
            result = (int)(currentProcess.WorkingSet64 / 1024 / 1024);
        }
        catch (Exception e)
        {
            Log.Error(e, e.Message);
        }

        return result;
    }
}
