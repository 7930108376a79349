/*
 * Boolean flags written as JSON under "pkcs7", "detached", "sendCertificate" and "sendChain"; each
 * stays false unless set, as bool properties do.
 */
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Security.CYRIBEXCrypto.Data
{
    public class CYRIBEXCryptoSignOptions
    {
        [JsonProperty("pkcs7")]
        public bool Pkcs7 { get; set; }

        [JsonProperty("detached")]
        public bool Detached { get; set; }

        [JsonProperty("sendCertificate")]
        public bool SendCertificate { get; set; }

        [JsonProperty("sendChain")]
        public bool SendChain { get; set; }
    }
}
