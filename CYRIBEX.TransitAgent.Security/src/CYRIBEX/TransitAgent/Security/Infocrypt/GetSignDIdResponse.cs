/*
 * Response returning the signature as Base64 text under "data".
 */
namespace CYRIBEX.TransitAgent.Security.Infocrypt
{
    internal sealed class GetSignDIdResponse : InfocryptResponse
    {
        [InfocryptField("data")]
        public string Base64Data { get; set; }
    }
}
