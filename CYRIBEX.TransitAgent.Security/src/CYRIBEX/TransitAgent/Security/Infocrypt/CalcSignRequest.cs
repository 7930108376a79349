/*
 * Request for "CALC_SIGN_H_ID" that names the certificate by "obj_id" and the signing context by
 * "ctx_handle".
 */
namespace CYRIBEX.TransitAgent.Security.Infocrypt
{
    internal sealed class CalcSignRequest : InfocryptRequest
    {
        public override string QueryId => "CALC_SIGN_H_ID";

        [InfocryptField("obj_id")]
        public string CertId { get; set; }

        [InfocryptField("ctx_handle")]
        public string CtxHandle { get; set; }
    }
}
