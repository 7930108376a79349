/*
 * Request body for calls inside an open session, sending the session id alongside the params.
 */
using System.Text.Json.Serialization;
using CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Params;

namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models;

public class BifitSessionRequest<T> : BifitRequest<T> where T : IParams
{
    [JsonPropertyName("sessionId")]
    public string? SessionId { get; set; }
}
