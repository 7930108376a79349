/*
 * Generic signed package made of a header, a payload of type T and an array of signatures, each
 * under a fixed lowercase JSON name.
 */
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Package
{
    public class PackageRoot<T>
    {
        [JsonProperty("header")]
        public PackageHeader Header { get; set; }
        [JsonProperty("payload")]
        public T Payload { get; set; }
        [JsonProperty("signatures")]
        public PackageSignature[] Signatures { get; set; }
    }
}
