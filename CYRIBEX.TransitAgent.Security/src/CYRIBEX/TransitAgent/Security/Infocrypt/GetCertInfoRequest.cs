/*
 * Request for "GET_OBJ_CERT_D_ID" that names the certificate object to fetch by "obj_id".
 */
namespace CYRIBEX.TransitAgent.Security.Infocrypt
{
    internal sealed class GetCertInfoRequest : InfocryptRequest
    {
        public override string QueryId => "GET_OBJ_CERT_D_ID";

        [InfocryptField("obj_id")]
        public string CertId { get; set; }
    }
}
