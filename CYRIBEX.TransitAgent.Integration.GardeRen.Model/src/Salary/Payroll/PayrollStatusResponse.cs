/*
 * Payroll registry status bound with Newtonsoft.Json; Error and PaymentErrors stay null when the
 * reply omits them, so readers must check them before use.
 */
using Newtonsoft.Json;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Salary.Payroll;

public class PayrollStatusResponse
{
    [JsonProperty("paymentRegistryId")] public long PaymentRegistryId { get; set; }

    [JsonProperty("status")] public BankStatus Status { get; set; }

    [JsonProperty("error")] public string? Error { get; set; }

    [JsonProperty("paymentErrors")] public List<string>? PaymentErrors { get; set; }
}
