using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Common;

/// <summary>
/// Signature pair for a letter. Both fields start as null! and must be set before serialising.
/// </summary>
public class DigestSignature
{
  /// <summary>
  /// Электронная подпись в Base64.
  /// </summary>
  [JsonProperty("base64Encoded")]
  public string Base64Encoded { get; set; } = null!;
  
  /// <summary>
  /// GUID сертификата в виде строки.
  /// </summary>
  [JsonProperty("certificateUuid")]
  public string CertificateUuid { get; set; } = null!;
}
