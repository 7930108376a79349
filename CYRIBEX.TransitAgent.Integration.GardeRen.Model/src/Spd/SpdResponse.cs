/*
 * Holds the replies to a document request: the created document id, a status with a BankStatus
 * value, and a metadata block listing stored files by id and version together with the contract
 * number.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Spd;

public class Metadata
{
    [JsonPropertyName("files")] public List<File> Files { get; set; }

    [JsonPropertyName("uniqueContractNumber")]
    public string UniqueContractNumber { get; set; }
}

/// <summary>
/// Named File, so it is ambiguous with System.IO.File wherever both namespaces are imported.
/// </summary>
public class File
{
    [JsonPropertyName("fileStorageDocumentId")]
    public string FileStorageDocumentId { get; set; }

    [JsonPropertyName("fileStorageDocumentVersion")]
    public int FileStorageDocumentVersion { get; set; }
}

public class SpdResponse
{
    [JsonPropertyName("documentId")] public string DocumentId { get; set; }
}

public class SpdStatusResponse
{
    /// <summary>
    /// Enums.BankStatus resolves through the enclosing namespaces; System.Text.Json reads enums as
    /// numbers unless a string converter is configured.
    /// </summary>
    [JsonPropertyName("status")] public Enums.BankStatus Status { get; set; }

    [JsonPropertyName("documentId")] public string DocumentId { get; set; }
}
