namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Results;

/// <summary>
/// Хранилище ключей
/// </summary>
public class KeystoreInfo
{
    /// <summary>
    /// Идентификатор хранилища ключей
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("id")]
    public string Id { get; set; }
}
