/*
 * Response holding the certificate text from "data"; the service decodes it as Base64.
 */
namespace CYRIBEX.TransitAgent.Security.Infocrypt
{
    internal sealed class GetCertInfoResponse : InfocryptResponse
    {
        [InfocryptField("data")]
        public string Base64CertData { get; set; }
    }
}
