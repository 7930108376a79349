/*
 * Generic JSON envelope pairing an integer "status" with a "content" payload of the caller's
 * chosen type.
 */
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Security.CYRIBEXCrypto.Data
{
    internal class CYRIBEXCryptoResponse<TContent>
    {
        [JsonProperty("status")]
        public int Status { get; set; }

        [JsonProperty("content")]
        public TContent Content { get; set; }
    }
}
