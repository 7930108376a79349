/*
 * Names the client to fetch, serialized under the JSON key clientId.
 */
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Common.Contracts.Adapter
{
    public class OrganizationCredentialsGetRequestContent
    {
        [JsonProperty("clientId")]
        public string ClientId { get; set; }
    }
}
