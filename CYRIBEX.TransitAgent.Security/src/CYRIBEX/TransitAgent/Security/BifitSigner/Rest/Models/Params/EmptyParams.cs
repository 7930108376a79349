/*
 * Implements IParams while declaring no properties at all.
 */
namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Params;

public class EmptyParams : IParams
{
}
