/*
 * Response returning a result in two Base64 parts, "head" and "suffix", kept as separate strings.
 */
namespace CYRIBEX.TransitAgent.Security.Infocrypt
{
    internal sealed class GetSignResponse : InfocryptResponse
    {
        [InfocryptField("head")]
        public string Base64Head { get; set; }

        [InfocryptField("suffix")]
        public string Base64Suffix { get; set; }
    }
}
