/*
 * Package header, written in JSON as sourceId and an integer type code.
 */
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Package
{
    public class PackageHeader
    {
        [JsonProperty("sourceId")]
        public string SourceId { get; set; }
        [JsonProperty("type")]
        public int Type { get; set; }
    }
}
