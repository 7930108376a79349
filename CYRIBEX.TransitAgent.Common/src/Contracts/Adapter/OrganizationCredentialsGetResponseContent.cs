/*
 * Returns one credentials record as an untyped JObject under the JSON key item.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CYRIBEX.TransitAgent.Common.Contracts.Adapter
{
    public class OrganizationCredentialsGetResponseContent
    {
        [JsonProperty("item")]
        public JObject Item { get; set; }
    }
}
