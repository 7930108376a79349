/*
 * JSON contracts for currency contract replies; the status reply reads "status" as a BankStatus
 * and carries the application id.
 */
using Newtonsoft.Json;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.CurrencyContract;

public class CurrencyContractResponse
{
}

public class CurrencyContractStatusResponse
{
    [JsonProperty("status")] public BankStatus Status { get; set; }

    [JsonProperty("openApiApplicationId")] public string OpenApiApplicationId { get; set; }
}
