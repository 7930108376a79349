using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Statements
{
    /// <summary>
    /// The decoded form of RalmebexStatement's payload string.
    /// </summary>
    public class StatementPayload
    {
        [JsonProperty("messageInfo")]
        public Messageinfo MessageInfo { get; set; }
        [JsonProperty("statement")]
        public Statement Statement { get; set; }
    }
}
