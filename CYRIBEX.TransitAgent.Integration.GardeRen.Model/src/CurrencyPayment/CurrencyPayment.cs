/*
 * JSON contracts for currency payments: the request names the payment by openApiPaymentId, the
 * reply returns paymentId, and the status reply carries a BankStatus and documentId.
 */
using Newtonsoft.Json;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.CurrencyPayment;

public class CurrencyPaymentRequest
{
    [JsonProperty("openApiPaymentId")] public string OpenApiPaymentId { get; set; }
}

public class CurrencyPaymentResponse
{
    [JsonProperty("paymentId")] public string PaymentId { get; set; }
}

public class CurrencyPaymentStatusResponse
{
    [JsonProperty("status")] public BankStatus Status { get; set; }

    [JsonProperty("documentId")] public string DocumentId { get; set; }
}
