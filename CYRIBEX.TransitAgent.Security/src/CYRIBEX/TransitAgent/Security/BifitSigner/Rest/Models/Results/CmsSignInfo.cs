namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Results;

/// <summary>
/// Атрибуты разобранного CMS-сообщения
/// </summary>
public class CmsSignInfo
{
    /// <summary>
    /// Подписанные данные
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("content")]
    public string Content { get; set; }

    /// <summary>
    /// Подписанты
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("signerInfos")]
    public IEnumerable<SignerInfo>? SignerInfos { get; set; }
}
