/*
 * Holds a text payload and its encoding label, as sent to and returned by the agent.
 */
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Security.CYRIBEXCrypto.Data;

public class CYRIBEXCryptoCrutchBlob
{
  [JsonProperty("content")]
  public string Content
  {
    get; set;
  }
  
  [JsonProperty("encoding")]
  public string Encoding
  {
    get; set;
  }
}
