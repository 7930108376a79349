/*
 * System.Text.Json shapes for two replies: the id of a created payment, and a BankStatus reported
 * for a document id.
 */
using System.Text.Json.Serialization;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Rsts;

public class RstsPaymentResponse
{
    [JsonPropertyName("id")] public string Id { get; set; }
}

public class RstsPaymentStatusResponse
{
    [JsonPropertyName("status")] public BankStatus Status { get; set; }
    [JsonPropertyName("documentId")] public string DocumentId { get; set; }
}
