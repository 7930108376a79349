/*
 * Adds the raw request bytes to the UserHash inherited from RequestBase.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Adapter.Requests;

public class CertificateRequestCreateRequest : RequestBase
{
  public byte[]? Request { get; set; }
}
