/*
 * Returns status request periods as a raw JSON string under periodsJson.
 */
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Common.Contracts.Adapter;

public class StatusRequestPeriodsResponseContent
{
    [JsonProperty("periodsJson")]
    public string PeriodsJson { get; set; }
}
