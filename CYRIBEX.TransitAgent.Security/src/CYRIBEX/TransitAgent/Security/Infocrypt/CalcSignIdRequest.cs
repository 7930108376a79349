/*
 * Request for "CALC_SIGN_ID" that names the certificate object by "obj_id".
 */
namespace CYRIBEX.TransitAgent.Security.Infocrypt
{
    internal sealed class CalcSignIdRequest : InfocryptRequest
    {
        public override string QueryId => "CALC_SIGN_ID";

        [InfocryptField("obj_id")]
        public string CertId { get; set; }
    }
}
