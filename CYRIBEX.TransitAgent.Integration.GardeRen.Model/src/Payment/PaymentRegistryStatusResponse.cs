/*
 * Reply to a payment-registry status query, bound with Newtonsoft.Json: each result entry pairs an
 * external payment id with a BankStatus, and each error entry pairs one with an error message.
 */
using Newtonsoft.Json;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Payment;

public class PaymentRegistryStatusResponse
{
    /// <summary>
    /// Neither list has an initializer, so a reply without result or resultError leaves that list
    /// null, not empty.
    /// </summary>
    [JsonProperty("result")] public List<RegistryResult> Result { get; set; }

    [JsonProperty("resultError")] public List<RegistryResultError> ResultError { get; set; }
}

public class RegistryResult
{
    [JsonProperty("externalPaymentId")] public string ExternalPaymentId { get; set; }

    [JsonProperty("status")] public BankStatus Status { get; set; }
}

public class RegistryResultError
{
    [JsonProperty("externalPaymentId")] public string ExternalPaymentId { get; set; }

    [JsonProperty("errorMessage")] public string ErrorMessage { get; set; }
}
