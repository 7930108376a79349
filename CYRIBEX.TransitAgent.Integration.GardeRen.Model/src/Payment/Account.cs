/*
 * Holds an account number and a bank BIC bound from JSON; each stays null if its field is missing.
 */
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Payment;

public class Account
{
    [JsonProperty("accountNumber")] public string AccountNumber { get; set; }

    [JsonProperty("bankBic")] public string BankBic { get; set; }
}
