/*
 * Create or update body: a client ID plus a free-form JObject payload, serialized as clientId and
 * payload.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CYRIBEX.TransitAgent.Common.Contracts.Adapter
{
    public class OrganizationCredentialsUpsertRequestContent
    {
        [JsonProperty("clientId")]
        public string ClientId { get; set; }

        [JsonProperty("payload")]
        public JObject Payload { get; set; }
    }
}
