namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Results;

/// <summary>
/// Only the signer certificate is read; other fields in the reply are ignored.
/// </summary>
public class SignerInfo
{
    /// <summary>
    /// X509 сертификат подписанта в формате BASE64(DER)
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("x509")]
    public string X509 { get; set; }
}
