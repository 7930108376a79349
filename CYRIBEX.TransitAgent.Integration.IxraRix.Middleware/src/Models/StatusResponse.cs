/*
 * Newtonsoft.Json model of a status response. It holds an id, a source id, an optional timestamp,
 * a status (an enum code plus an optional comment), and child responses of the same shape.
 */
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums;
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Models;

public class StatusResponse
{
    /// <summary>
    /// With no PropertyName set, this maps to the JSON name "Meta".
    /// </summary>
    [JsonProperty]
    public object Meta { get; set; } = default!;

    [JsonProperty(PropertyName = "id")]
    public long Id { get; set; }

    [JsonProperty(PropertyName = "sourceId")]
    public string SourceId { get; set; } = default!;

    [JsonProperty(PropertyName = "timestamp")]
    public DateTime? Timestamp { get; set; }

    [JsonProperty(PropertyName = "status")]
    public StatusObject Status { get; set; } = default!;

    /// <summary>
    /// Each item is itself a StatusResponse, so responses can nest to any depth.
    /// </summary>
    [JsonProperty(PropertyName = "items")]
    public StatusResponse[] Items { get; set; } = default!;
}

public class StatusObject
{
    [JsonProperty(PropertyName = "id")]
    public BankStatus Id { get; set; }

    [JsonProperty(PropertyName = "comment")]
    public string? Comment { get; set; }
}
