using Newtonsoft.Json;
using System.Collections.Generic;

namespace CYRIBEX.TransitAgent.Security.CYRIBEXCrypto.Data
{
  /// <summary>
  /// The certificate as returned by the agent's "/csp/head" endpoint. FindCertificate reads only
  /// the serial number and the surnames of the issuer and subject (their organizations when they
  /// have no surname).
  /// </summary>
  public class CYRIBEXCryptoCertificate
  {
    [JsonProperty("keyId")]
    public string KeyId { get; set; }

    [JsonProperty("serialNumber")]
    public string SerialNumber { get; set; }

    [JsonProperty("issuer")]
    public CYRIBEXCryptoCertificateParty Issuer { get; set; }

    [JsonProperty("subject")]
    public CYRIBEXCryptoCertificateParty Subject { get; set; }

    [JsonProperty("extendedKeyUsages")]
    public List<string> ExtendedKeyUsages { get; set; }
  }
}
