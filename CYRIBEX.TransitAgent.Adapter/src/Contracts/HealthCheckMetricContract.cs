/*
 * One health-check reading: a metric key, its text value and its health status.
 */
using CYRIBEX.TransitAgent.Common.Enums;

namespace CYRIBEX.TransitAgent.Adapter.Contracts
{
    public class HealthCheckMetricContract
    {
        public string? Key { get; set; }
        public string? Value { get; set; }
        public HealthCheckStatus Status { get; set; }
    }
}
