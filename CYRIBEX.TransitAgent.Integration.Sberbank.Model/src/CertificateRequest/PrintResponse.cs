/*
 * Print result read from JSON: PDF data and a CMS value, both kept as strings.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.CertificateRequest;

public class PrintResponse
{
  [JsonProperty("pdfData")]
  public string? PdfData { get; set; }

  [JsonProperty("cms")]
  public string? Cms { get; set; }
}
