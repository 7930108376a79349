/*
 * JSON record of a session with three strings, bound by Newtonsoft.Json to the "id", "type" and
 * "profile" keys.
 */
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Security.CYRIBEXCrypto.Data
{
    internal class CYRIBEXCryptoSession
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("profile")]
        public string Profile {get; set; }
    }
}
