namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Params;

/// <summary>
/// Marks a type that is sent as the "params" object of a Bifit.Signer request.
/// </summary>
public interface IParams
{
}
