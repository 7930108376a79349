/*
 * Request for query "SET_SIGN_DATA_H_ID" that carries Base64 data under "data" and a context
 * handle under "ctx_handle".
 */
namespace CYRIBEX.TransitAgent.Security.Infocrypt
{
    internal sealed class AddSignDataRequest : InfocryptRequest
    {
        public override string QueryId => "SET_SIGN_DATA_H_ID";

        [InfocryptField("data")]
        public string Base64Data { get; set; }

        [InfocryptField("ctx_handle")]
        public string CtxHandle { get; set; }
    }
}
