/*
 * Holds an account statement query for Newtonsoft.Json; account, from and to are Required.Always,
 * so a null or missing value among them throws on serialization and deserialization.
 */
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Statements;

public class StatementRequest
{
    [JsonProperty("accountNumber", Required = Required.Always)]
    public string AccountNumber { get; set; }

    [JsonProperty("from", Required = Required.Always)]
    public string From { get; set; }

    [JsonProperty("to", Required = Required.Always)]
    public string To { get; set; }

    /// <summary>
    /// Limit is a string, not a number, so it is written as a JSON string; Limit and Cursor may be
    /// left null.
    /// </summary>
    [JsonProperty("limit")]
    public string Limit { get; set; }

    [JsonProperty("cursor")] public string Cursor { get; set; }
}
