/*
 * Request for "GET_SIGN_CMS_H_ID" that names the signing context by "ctx_handle".
 */
namespace CYRIBEX.TransitAgent.Security.Infocrypt
{
    internal sealed class GetSignRequest : InfocryptRequest
    {
        public override string QueryId => "GET_SIGN_CMS_H_ID";

        [InfocryptField("ctx_handle")]
        public string CtxHandle { get; set; }

    }
}
