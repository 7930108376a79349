/*
 * Pairs a document's external id with a type string.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Common;

public class LinkedDoc
{
  public string? DocExtId { get; set; }

  public string? Type { get; set; }
}
