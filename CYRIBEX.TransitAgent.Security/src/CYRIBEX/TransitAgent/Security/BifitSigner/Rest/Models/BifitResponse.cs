/*
 * Envelope for Bifit Signer replies, holding either an error or a result.
 */
using System.Text.Json.Serialization;

namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models;

public class BifitResponse<TResult>
{
    /// <summary>
    /// Содержит информацию об ошибке в случае неудачно выполненного запроса.
    /// </summary>
    [JsonPropertyName("error")]
    public Error? Error { get; set; }

    [JsonPropertyName("result")]
    public TResult? Result { get; set; }

    /// <summary>
    /// Only a non-null Error means failure, and this flag is never serialized.
    /// </summary>
    [JsonIgnore]
    public bool IsFailure => Error != null;
}
