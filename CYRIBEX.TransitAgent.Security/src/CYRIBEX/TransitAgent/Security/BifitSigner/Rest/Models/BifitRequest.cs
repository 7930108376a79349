/*
 * Request body that nests call parameters under a JSON params property, without a session id.
 */
using System.Text.Json.Serialization;
using CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Params;

namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models;

public class BifitRequest<T> where T : IParams
{
    [JsonPropertyName("params")]
    public T Params { get; set; }
}
