namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Params;

/// <summary>
/// Параметры разбора сертификата
/// </summary>
public class ParseCertificateParams : IParams
{
    /// <summary>
    /// Сертификат
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("x509")]
    public string X509 { get; set; }

    /// <summary>
    /// Формат сертификата
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("format")]
    public string Format { get; set; }
}
