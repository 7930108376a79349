/*
 * Builds a monitoring snapshot of the running process: the time, assembly version, database size,
 * CPU and RAM use, configured title and message queue size. Each metric comes from its own
 * protected virtual method. Each method catches any exception, logs it and returns zero, so one
 * failing probe does not fail the snapshot. The database and queue probes each create and dispose
 * their own unit of work from the factory. Health-check metrics are always empty here.
 */
using Microsoft.EntityFrameworkCore;
using System.Diagnostics;
using CYRIBEX.TransitAgent.Adapter;
using CYRIBEX.TransitAgent.Adapter.Contracts;
using CYRIBEX.TransitAgent.Adapter.Interfaces.Configuration;
using CYRIBEX.TransitAgent.Adapter.Services.Monitoring;
using CYRIBEX.TransitAgent.Gateway.Database.Repositories;
using Serilog;

namespace CYRIBEX.TransitAgent.Gateway.Services;

/// <inheritdoc />
public class MonitoringService : IMonitoringServiceBase
{
    protected readonly IUnitOfWorkFactory _unitOfWorkFactory;
    protected readonly IConfigurationService _configurationService;
    /// <summary>
    /// Every probe returns this on failure, so a zero metric can mean either a real zero or an
    /// error.
    /// </summary>
    protected const int UNKNOWN_VALUE = 0;

    public MonitoringService(
        IUnitOfWorkFactory unitOfWorkFactory,
        IConfigurationService configurationService)
    {
        _unitOfWorkFactory = unitOfWorkFactory;
        _configurationService = configurationService;
    }

    /// <inheritdoc />
    public virtual async Task<MonitoringInfoContract> GetCurrentAdapterMonitoringInfoAsync(
        CancellationToken cancellationToken)
    {
        return new MonitoringInfoContract
        {
            DateTime = DateTime.Now,
            Version = typeof(App).Assembly.GetName().Version!.ToString(3),
            DbSize = await GetDbSizeAsync(cancellationToken),
            CpuUsage = await GetCpuUsageAsync(cancellationToken),
            RamUsage = GetRAMUsage(),
            MonitoringSource = _configurationService.Title,
            QueueSize = await GetQueueSizeAsync(cancellationToken)
        };
    }
    
    /// <inheritdoc />
    public virtual Task<HealthCheckMetricContract[]> GetHealthCheckMetricsAsync(
        CancellationToken cancellationToken)
    {
        return Task.FromResult(Array.Empty<HealthCheckMetricContract>());
    }

    /// <summary>
    ///   Получить размер очереди
    /// </summary>
    /// <param name="cancellationToken"> Токен отмены </param>
    protected virtual async Task<int> GetQueueSizeAsync(CancellationToken cancellationToken)
    {
        try
        {
            using var unitOfWork = _unitOfWorkFactory.Create();
            return await unitOfWork.GetMessagesQueueSizeAsync(cancellationToken);
        }
        catch (Exception ex)
        {
            Log.Error(ex, ex.Message);
            return UNKNOWN_VALUE;
        }
    }

    /// <summary>
    ///   Получить размер 
    /// </summary>
    /// <param name="cancellationToken"> Токен отмены </param>
    protected virtual async Task<int> GetDbSizeAsync(CancellationToken cancellationToken)
    {
        try
        {
            // This is a PostgreSQL query. Each database's size is cut to whole megabytes before
            // the sum, so three databases of 1.5 MB each give 3, not 4.
            const string SQL_QUERY_DB_SIZE =
                "SELECT SUM (db_size) FROM (SELECT pg_database_size(pg_database.datname)/1024/1024 as db_size FROM pg_database) as size;";
            
            using var unitOfWork = _unitOfWorkFactory.Create();
            return await unitOfWork.ExecuteSqlAsync(SQL_QUERY_DB_SIZE, cancellationToken);
        }
        catch (Exception ex)
        {
            Log.Error(ex, ex.Message);
            return UNKNOWN_VALUE;
        }
    }

    /// <summary>
    ///   Получить использование CPU
    /// </summary>
    /// <param name="cancellationToken"> Токен отмены </param>
    protected virtual async Task<int> GetCpuUsageAsync(CancellationToken cancellationToken)
    {
        try
        {
            using var prc = Process.GetCurrentProcess();
            prc.Refresh();

            const string PROCESSOR_COUNTER = "Processor";

            // If no category is named "Processor", the counter is built from the Russian category
            // and counter names instead.
            var category = PerformanceCounterCategory.GetCategories()
                .FirstOrDefault(b => b.CategoryName == PROCESSOR_COUNTER)
                ?.CategoryName;

            using var cpuCounter = category == null
                ? new PerformanceCounter("Процесс", "% загруженности процессора", prc.ProcessName, true)
                : new PerformanceCounter("Process", "% Processor Time", prc.ProcessName, true);

            // Сбрасываем счетчик и ждем некоторое время, чтобы увидеть текущее значение использования.
            cpuCounter.NextValue();
            // The first NextValue only sets a baseline, and the second reads usage over this
            // one-second window. Cancelling here throws, which the catch logs before it returns
            // zero.
            await Task.Delay(1000, cancellationToken);

            // A process's processor time adds up across cores, so dividing by the core count gives
            // a 0–100 share. For example, 200 on 8 cores gives 25.
            return (int) (cpuCounter.NextValue() / Environment.ProcessorCount);
        }
        catch (Exception ex)
        {
            Log.Error(ex, ex.Message);
            return UNKNOWN_VALUE;
        }
    }

    /// <summary>
    ///   Получить использование RAM
    /// </summary>
    protected virtual int GetRAMUsage()
    {
        try
        {
            var prc = Process.GetCurrentProcess();
            prc.Refresh();

            const int KILO = 1024;
            // The working set in bytes is truncated to whole megabytes, so 157,286,400 bytes gives
            // 150.
            return (int) (prc.WorkingSet64 / KILO / KILO);
        }
        catch (Exception ex)
        {
            Log.Error(ex, ex.Message);
            return UNKNOWN_VALUE;
        }
    }
}
