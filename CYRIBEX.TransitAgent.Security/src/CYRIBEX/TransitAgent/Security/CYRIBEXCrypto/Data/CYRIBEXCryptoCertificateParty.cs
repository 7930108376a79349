/*
 * Holds the organization and surname fields of an issuer or subject, read from JSON.
 */
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Security.CYRIBEXCrypto.Data
{
  public class CYRIBEXCryptoCertificateParty
  {
    [JsonProperty("organization")]
    public string Organization { get; set; }

    [JsonProperty("surname")]
    public string Surname { get; set; }
  }
}
