/*
 * Returns the current adapter's monitoring information and an array of health-check metrics, both
 * asynchronously and both cancellable.
 */
using CYRIBEX.TransitAgent.Adapter.Contracts;

namespace CYRIBEX.TransitAgent.Adapter.Services.Monitoring
{
    public interface IMonitoringServiceBase
    {
        Task<MonitoringInfoContract> GetCurrentAdapterMonitoringInfoAsync(CancellationToken cancellationToken);
        Task<HealthCheckMetricContract[]> GetHealthCheckMetricsAsync(CancellationToken cancellationToken);
    }
}
