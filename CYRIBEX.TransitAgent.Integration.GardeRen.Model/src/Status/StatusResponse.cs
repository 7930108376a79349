/*
 * Holds a general status reply: a BankStatus value, an optional error message, and untyped meta
 * that Newtonsoft fills with a JToken such as JObject.
 */
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Status;

public class StatusResponse
{
    [JsonProperty("status")] public BankStatus Status { get; set; }

    [JsonProperty("errorMessage")] public string? ErrorMessage { get; set; }

    [JsonProperty("meta")] public object? Meta { get; set; }
}
