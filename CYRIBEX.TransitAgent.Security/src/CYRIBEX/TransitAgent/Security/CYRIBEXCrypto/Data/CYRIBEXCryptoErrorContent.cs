/*
 * Holds the agent's error code and message, read when a reply's status is not 200.
 */
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Security.CYRIBEXCrypto.Data;

public class CYRIBEXCryptoErrorContent
{
  [JsonProperty("code")]
  public string Code { get; set; }

  [JsonProperty("message")]
  public string Message { get; set; }
}
