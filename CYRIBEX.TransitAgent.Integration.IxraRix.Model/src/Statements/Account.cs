/*
 * Statement account that holds only its number, under the JSON name number.
 */
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Statements
{
    public class Account
    {
        [JsonProperty("number")]
        public string Number { get; set; } // Номер счета
    }
}
