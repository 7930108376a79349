/*
 * JSON shape holding two lists of strings, read from the "rsa" and "gost" keys.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CYRIBEX.TransitAgent.Security.CYRIBEXCrypto.Data
{
    public class CYRIBEXCryptoProfiles
    {
        [JsonProperty("rsa")]
        public List<string> RSA { get; set; }

        [JsonProperty("gost")]
        public List<string> GOST { get; set; }
    }
}
