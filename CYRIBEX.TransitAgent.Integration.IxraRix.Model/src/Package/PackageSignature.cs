/*
 * One signature entry: its header plus the signature value as a string.
 */
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Package
{
    public class PackageSignature
    {
        [JsonProperty("header")]
        public SignatureHeader Header { get; set; }
        [JsonProperty("signature")]
        public string Signature { get; set; }
    }
}
