/*
 * Request for "GET_SIGN_D_ID"; it sends only the inherited query id.
 */
namespace CYRIBEX.TransitAgent.Security.Infocrypt
{
    internal sealed class GetSignDIdRequest : InfocryptRequest
    {
        public override string QueryId => "GET_SIGN_D_ID";
    }
}
