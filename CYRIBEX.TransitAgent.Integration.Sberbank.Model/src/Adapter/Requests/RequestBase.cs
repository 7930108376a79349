/*
 * Base for the adapter request models here; it carries only UserHash.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Adapter.Requests;

public class RequestBase
{
  public string? UserHash { get; set; }
}
