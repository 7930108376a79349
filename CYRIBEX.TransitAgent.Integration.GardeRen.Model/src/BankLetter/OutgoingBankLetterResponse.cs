using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.BankLetter;

public class OutgoingBankLetterResponse
{
    [JsonProperty("id")] public string Id { get; set; }
}
