/*
 * Holds one certificate's data: an active flag, the certificate text, its issuer, serial number
 * and Uuid.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Crypto;

public sealed class CertificateInfo {
  public bool Active { get; set; }

  public string Cert { get; set; }

  public string Issuer { get; set; }

  public string SerialNumber { get; set; }

  public string Uuid { get; set; }
}
