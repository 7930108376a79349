/*
 * Attachment reference in a signature header: a long id and an integer hash algorithm code.
 */
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Package
{
    public class SignatureHeaderAttachment
    {
        [JsonProperty("id")]
        public long Id { get; set; }
        [JsonProperty("hashAlgorithm")]
        public int HashAlgorithm { get; set; }
    }
}
