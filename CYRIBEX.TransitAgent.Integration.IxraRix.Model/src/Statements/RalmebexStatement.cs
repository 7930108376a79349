/*
 * Statement package whose payload stays an undecoded string rather than a typed object, next to
 * the usual header.
 */
using Newtonsoft.Json;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Package;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Statements
{
    public class RalmebexStatement
    {
        [JsonProperty("header")]
        public PackageHeader Header { get; set; }
        [JsonProperty("payload")]
        public string PayloadBase64URL { get; set; }
    }
}
