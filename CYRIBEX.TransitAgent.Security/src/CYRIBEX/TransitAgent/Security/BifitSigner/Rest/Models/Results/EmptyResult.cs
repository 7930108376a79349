/*
 * Declares no properties, so any JSON object deserialized into it keeps no data.
 */
namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Results;

public class EmptyResult
{
}
