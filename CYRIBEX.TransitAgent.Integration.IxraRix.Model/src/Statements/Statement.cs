/*
 * Statement body inside the payload, holding just the account.
 */
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Statements
{
    public class Statement
    {
        [JsonProperty("account")]
        public Account Account { get; set; } // Данные по счету
    }
}
