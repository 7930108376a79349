/*
 * Credentials list reply. The JSON keys are fixed by JsonProperty, so renaming a C# property does
 * not change the wire format.
 */
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Common.Contracts.Adapter
{
    public class OrganizationCredentialsResponseContent
    {
        [JsonProperty("items")]
        public OrganizationCredentialsItem[] Items { get; init; }

        /// <summary>
        /// One list entry with client ID, description and integer auth mode.
        /// </summary>
        public class OrganizationCredentialsItem
        {
            [JsonProperty("clientId")]
            public string ClientId { get; set; }

            [JsonProperty("description")]
            public string Description { get; set; }

            [JsonProperty("authMode")]
            public int AuthMode { get; set; }
        }
    }
}
