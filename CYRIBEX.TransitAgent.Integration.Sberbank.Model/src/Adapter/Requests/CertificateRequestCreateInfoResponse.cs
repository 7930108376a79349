/*
 * Carries a certificate center's code and number plus the organization name, exposed through
 * ICertificateRequestCreateInfo.
 */
using CYRIBEX.TransitAgent.Common.Interfaces;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Adapter.Requests;

public class CertificateRequestCreateInfoResponse : ICertificateRequestCreateInfo
{
  public string? CertificateCenterCode { get; set; }
  
  public string? CertificateCenterNum { get; set; }
  
  public string? OrganizationName { get; set; }
}
