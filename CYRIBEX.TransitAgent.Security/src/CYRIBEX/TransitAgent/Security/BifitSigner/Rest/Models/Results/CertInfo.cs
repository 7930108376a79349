namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Results;

/// <summary>
/// One certificate entry from the service; CertId is the value later passed back in
/// SetKeyByCertificateParams.
/// </summary>
public class CertInfo
{
    /// <summary>
    /// Идентификатор сертификата
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("certId")]
    public string CertId { get; set; }

    /// <summary>
    /// Информация о сертификате
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("certificateProperties")]
    public CertificateProperties CertificateProperties { get; set; }

    /// <summary>
    /// X509 сертификат в формате BASE64(DER)
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("x509")]
    public string X509 { get; set; }
}
