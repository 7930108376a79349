using Newtonsoft.Json;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Package;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Statements
{
    /// <summary>
    /// Outgoing statement request. It has the same header shape as RalmebexStatement, but with a typed
    /// payload.
    /// </summary>
    public class StatementRequest
    {
        [JsonProperty("header")]
        public PackageHeader Header { get; set; }
        [JsonProperty("payload")]
        public StatementRequestPayload Payload { get; set; }
    }
}
