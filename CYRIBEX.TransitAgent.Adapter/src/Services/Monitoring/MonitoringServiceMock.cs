using CYRIBEX.TransitAgent.Adapter.Interfaces.Configuration;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CYRIBEX.TransitAgent.Adapter.Services.Monitoring;

public class MonitoringServiceMock : IMonitoringServiceBase
{
    protected readonly IConfigurationService _configurationService;

    public MonitoringServiceMock(IConfigurationService configurationService)
    {
        _configurationService = configurationService;
    }

    public Task<MonitoringInfoContract> GetCurrentAdapterMonitoringInfoAsync(CancellationToken cancellationToken)
    {
        // Every other field keeps its default: 0 for the numbers, DateTime.MinValue for the time,
        // and null for TokenStatus.
        return Task.FromResult(new MonitoringInfoContract
        {
            MonitoringSource = _configurationService.Title,
            Version = typeof(App).Assembly.GetName().Version.ToString(3)
        });
    }

    public Task<Adapter.Contracts.HealthCheckMetricContract[]> GetHealthCheckMetricsAsync(CancellationToken cancellationToken)
    {
        return Task.FromResult(Array.Empty<Adapter.Contracts.HealthCheckMetricContract>());
    }
}
