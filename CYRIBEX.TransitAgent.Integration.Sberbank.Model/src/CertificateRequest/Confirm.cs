/*
 * Confirmation payload with CMS and print signatures, mapped to camelCase JSON names by Newtonsoft
 * attributes.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.CertificateRequest;

public class Confirm
{
  [JsonProperty("cmsSign")]
  public string? CmsSign { get; set; }

  [JsonProperty("printSign")]
  public string? PrintSign { get; set; }
}
