/*
 * Payload of an outgoing statement request: who sends it and the filter to apply.
 */
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Statements
{
    public class StatementRequestPayload
    {
        [JsonProperty("sender")]
        public StatementSender Sender { get; set; }
        [JsonProperty("filter")]
        public StatementFilter Filter { get; set; }
    }
}
