/*
 * Extends RequestBase with an ExternalId, so derived requests carry both fields.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Adapter.Requests;

public class DocumentRequestBase : RequestBase
{
  public string? ExternalId { get; set; }
}
