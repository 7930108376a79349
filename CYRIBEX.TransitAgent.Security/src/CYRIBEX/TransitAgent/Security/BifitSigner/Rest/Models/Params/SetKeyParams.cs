namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Params;

/// <summary>
/// Same JSON shape as KeySetParams, kept as a separate type per call.
/// </summary>
public class SetKeyParams : IParams
{
    /// <summary>
    /// Идентификатор ключа в хранилище
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("keyAlias")]
    public string KeyAlias { get; set; }
}
