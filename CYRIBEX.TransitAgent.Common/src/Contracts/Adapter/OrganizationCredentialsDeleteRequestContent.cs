/*
 * Names the client to delete, serialized under the JSON key clientId.
 */
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Common.Contracts.Adapter
{
    public class OrganizationCredentialsDeleteRequestContent
    {
        [JsonProperty("clientId")]
        public string ClientId { get; set; }
    }
}
