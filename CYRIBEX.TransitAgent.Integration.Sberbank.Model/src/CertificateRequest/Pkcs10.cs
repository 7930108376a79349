/*
 * Two string fields, BicryptId and Cms, nested inside CertRequestEio.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.CertificateRequest;

public class Pkcs10
{
  public string? BicryptId { get; set; }
  
  public string? Cms { get; set; }
}
