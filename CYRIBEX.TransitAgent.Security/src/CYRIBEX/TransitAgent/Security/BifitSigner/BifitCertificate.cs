/*
 * Holds the keystore and key choice, plus PIN codes, used when signing.
 */
namespace CYRIBEX.TransitAgent.Security.BifitSigner;

public class BifitCertificate
{
    public int KeystoreType { get; set; }
    public string? KeystoreId { get; set; }
    public string? KeystorePinCode { get; set; }
    public string? CertificateId { get; set; }
    public string? KeyAlias { get; set; }
    public string? KeyId { get; set; }
    public string? Password { get; set; }

    /// <summary>
    /// A nonblank CertificateId makes signing pick the key through its certificate; otherwise
    /// KeyAlias is used.
    /// </summary>
    public bool IsCertificate => !string.IsNullOrWhiteSpace(CertificateId);
}
