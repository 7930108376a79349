/*
 * Error code and message from Bifit Signer; Session.Execute also builds one with code -1.
 */
using System.Text.Json.Serialization;

namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models;

public class Error
{
    [JsonPropertyName("code")]
    public int Code { get; set; }

    [JsonPropertyName("message")]
    public string? Message { get; set; }
}
