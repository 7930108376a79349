/*
 * Names the signing algorithm and an attachment reference.
 */
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Package
{
    public class SignatureHeader
    {
        [JsonProperty("algorithmName")]
        public string AlgorithmName { get; set; }
        /// <summary>
        /// Included even when null, so the JSON has an attachment key in every case, written as
        /// null when unset.
        /// </summary>
        [JsonProperty("attachment", NullValueHandling = NullValueHandling.Include)]
        public SignatureHeaderAttachment Attachment { get; set; }
    }
}
