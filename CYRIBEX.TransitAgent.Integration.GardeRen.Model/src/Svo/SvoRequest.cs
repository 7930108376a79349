/*
 * Models a request with System.Text.Json attributes. A base type carries a Document wrapper
 * holding an id. The derived request adds an account, a contact person, free-text info and a list
 * of parts. Each part has a sum, an operation type code, expected dates, and nested payment,
 * contract and document entries.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Common;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Svo;

public class SvoRequestId
{
    [JsonPropertyName("document")] public Document Document { get; set; }
}

/// <summary>
/// Inherits the Document wrapper, so the id is written nested as document.id rather than at the top
/// level.
/// </summary>
public class SvoRequest : SvoRequestId
{
    [JsonPropertyName("account")] public string Account { get; set; }
    [JsonPropertyName("parts")] public List<Part> Parts { get; set; }
    [JsonPropertyName("contactPerson")] public ContactPerson ContactPerson { get; set; }
    [JsonPropertyName("additionalInfo")] public string AdditionalInfo { get; set; }
}

public class Part
{
    [JsonPropertyName("id")] public string Id { get; set; }
    [JsonPropertyName("payment")] public Payment Payment { get; set; }
    /// <summary>
    /// Sum is a double, unlike the decimal amounts in the payroll models.
    /// </summary>
    [JsonPropertyName("sum")] public double Sum { get; set; }
    [JsonPropertyName("contract")] public Contract Contract { get; set; }
    [JsonPropertyName("operationTypeCode")] public string OperationTypeCode { get; set; }
    [JsonPropertyName("documents")] public List<DocumentItem> Documents { get; set; }
    /// <summary>
    /// Both dates are non-nullable DateTime, so an unset date serializes as 0001-01-01T00:00:00.
    /// </summary>
    [JsonPropertyName("expectedPaybackDate")] public DateTime ExpectedPaybackDate { get; set; }
    [JsonPropertyName("expectedDeliveryDate")] public DateTime ExpectedDeliveryDate { get; set; }
}

public class Details
{
    [JsonPropertyName("uniqueContractNumber")] public string UniqueContractNumber { get; set; }
}

public class Document
{
    [JsonPropertyName("id")] public string Id { get; set; }
}

/// <summary>
/// Payment, Contract, DocumentItem and ContactPerson declare no properties, so they serialize as {}
/// and drop incoming fields.
/// </summary>
public class Payment
{
}

public class Contract
{
}

public class DocumentItem
{
}

public class ContactPerson
{
}
