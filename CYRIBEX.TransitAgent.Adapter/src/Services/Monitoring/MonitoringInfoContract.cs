/*
 * JSON shape of one monitoring snapshot, with snake_case property names set through Newtonsoft
 * attributes. MonitoringServiceBase fills RAM and database size in megabytes and CPU as a percent.
 */
using CYRIBEX.TransitAgent.Adapter.Enums;
using Newtonsoft.Json;
using System;

namespace CYRIBEX.TransitAgent.Adapter.Services.Monitoring;

public class MonitoringInfoContract
{
    [JsonProperty("date_time")]
    public DateTime DateTime { get; set; }

    [JsonProperty("monitoring_source")]
    public string MonitoringSource { get; set; }

    [JsonProperty("ram_usage")]
    public int RamUsage { get; set; }

    [JsonProperty("cpu_usage")]
    public int CpuUsage { get; set; }

    [JsonProperty("db_size")]
    public int DbSize { get; set; }

    [JsonProperty("version")]
    public string Version { get; set; }

    [JsonProperty("queue_size")]
    public int QueueSize { get; set; }

    /// <summary>
    /// Nullable, and not assigned by the monitoring services shown here, so it stays null unless
    /// other code sets it.
    /// </summary>
    [JsonProperty("token_status")]
    public TokenStatus? TokenStatus { get; set; }
}
