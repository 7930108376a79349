/*
 * Certificate-request data for one user: contact and identity fields, organization name, request
 * number, external id and a nested Pkcs10 holding BicryptId and Cms strings.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.CertificateRequest;

public class CertRequestEio
{
  public string? Email { get; set; }

  public string? ExternalId { get; set; }

  public string? Login { get; set; }

  public string? Number { get; set; }

  public string? OrgName { get; set; }

  public Pkcs10? Pkcs10 { get; set; }

  public string? UserName { get; set; }

  public string? UserPosition { get; set; }

  public string? Snils { get; set; }

  public string? Inn { get; set; }
}
