/*
 * Models a document request with System.Text.Json attributes. A base type holds only the document
 * id. The derived request adds a contract number, a reference date and a list of document rows,
 * and nested types describe each row's attachments and sums. Newtonsoft.Json ignores
 * JsonPropertyName, so serializing these types through it would emit the C# property names instead
 * of these keys.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Spd;

public class SpdRequestId
{
    [JsonPropertyName("documentId")] public string DocumentId { get; set; }
}

/// <summary>
/// Inherits DocumentId, so a serialized SpdRequest carries documentId next to its own keys.
/// </summary>
public class SpdRequest : SpdRequestId
{
    [JsonPropertyName("uniqueContractNumber")] public string UniqueContractNumber { get; set; }
    [JsonPropertyName("referenceDate")] public DateTime ReferenceDate { get; set; }
    [JsonPropertyName("documents")] public List<DocumentInfo> Documents { get; set; }
}

public class DocumentInfo
{
    [JsonPropertyName("rowNumber")] public int RowNumber { get; set; }
    [JsonPropertyName("rowId")] public string RowId { get; set; }
    [JsonPropertyName("documentNumber")] public string DocumentNumber { get; set; }
    /// <summary>
    /// Stored independently of DocumentNumber; nothing here keeps the flag and the number
    /// consistent.
    /// </summary>
    [JsonPropertyName("isDocumentNumberEmpty")] public bool IsDocumentNumberEmpty { get; set; }
    [JsonPropertyName("documentDate")] public DateTime DocumentDate { get; set; }
    [JsonPropertyName("typeCode")] public string TypeCode { get; set; }
    [JsonPropertyName("supplyAttribute")] public int SupplyAttribute { get; set; }
    /// <summary>
    /// SumInfo declares no properties, so a set value serializes as {} and an unset one as null.
    /// </summary>
    [JsonPropertyName("documentSum")] public SumInfo DocumentSum { get; set; }
    [JsonPropertyName("contractSum")] public SumInfo ContractSum { get; set; }
    /// <summary>
    /// Non-nullable DateTime, so an unset term serializes as 0001-01-01T00:00:00.
    /// </summary>
    [JsonPropertyName("plannedTerm")] public DateTime PlannedTerm { get; set; }
    [JsonPropertyName("shipmentCountryCode")] public string ShipmentCountryCode { get; set; }
    [JsonPropertyName("isThirdPartyPaymentChina")] public bool IsThirdPartyPaymentChina { get; set; }
    [JsonPropertyName("isFreeDelivery")] public bool IsFreeDelivery { get; set; }
    [JsonPropertyName("note")] public string Note { get; set; }
    [JsonPropertyName("attachments")] public List<Attachment> Attachments { get; set; }
}

public class Attachment
{
    [JsonPropertyName("fileStorageDocumentName")] public string FileStorageDocumentName { get; set; }
    [JsonPropertyName("fileStorageDocumentId")] public string FileStorageDocumentId { get; set; }
    /// <summary>
    /// Same id and version pair as the File type in SpdResponse.cs.
    /// </summary>
    [JsonPropertyName("fileStorageDocumentVersion")] public int FileStorageDocumentVersion { get; set; }
}

/// <summary>
/// With no members, any amount fields in incoming JSON are dropped on deserialization.
/// </summary>
public class SumInfo
{
}
