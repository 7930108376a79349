/*
 * Request body carrying one Document as the JSON field document; JsonPropertyName takes effect
 * only under System.Text.Json.
 */
using System.Text.Json.Serialization;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Svo;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Rsts;

public class RstsPaymentRequestId
{
    [JsonPropertyName("document")] public Document Document { get; set; }
}

public class RstsPaymentRequest : RstsPaymentRequestId
{
}
