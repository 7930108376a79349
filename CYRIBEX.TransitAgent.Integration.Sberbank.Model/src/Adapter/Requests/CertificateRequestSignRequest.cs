/*
 * Adds content bytes to the ExternalId and UserHash inherited through DocumentRequestBase.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Adapter.Requests;

public class CertificateRequestSignRequest : DocumentRequestBase
{
  public byte[]? Content { get; set; }
}
