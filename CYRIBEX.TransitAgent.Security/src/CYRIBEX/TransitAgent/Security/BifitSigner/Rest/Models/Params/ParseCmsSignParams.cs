namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Params;

/// <summary>
/// Параметры разбора CMS-сообщения
/// </summary>
public class ParseCmsSignParams : IParams
{
    /// <summary>
    /// CMS-сообщение
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("cmsSign")]
    public string CmsSign { get; set; }

    /// <summary>
    /// Формат сообщения
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("format")]
    public string Format { get; set; }
}
