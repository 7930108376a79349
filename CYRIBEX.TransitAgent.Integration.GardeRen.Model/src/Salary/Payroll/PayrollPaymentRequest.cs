/*
 * Identifies one payment within a payment registry by its id and the registry id, and carries the
 * account, purpose, document number and execution order.
 */
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Salary.Payroll;

public class PayrollPaymentRequest
{
    [JsonProperty("id")] public string Id { get; set; }

    [JsonProperty("paymentRegistryId")] public string PaymentRegistryId { get; set; }

    [JsonProperty("accountNumber")] public string AccountNumber { get; set; }

    [JsonProperty("purpose")] public string Purpose { get; set; }

    [JsonProperty("documentNumber")] public string DocumentNumber { get; set; }

    /// <summary>
    /// ExecutionOrder is a string, so any numeric form is kept as text.
    /// </summary>
    [JsonProperty("executionOrder")] public string ExecutionOrder { get; set; }
}
