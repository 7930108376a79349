/*
 * Holds the replies to that request: the created id, a status reply with a BankStatus value and
 * document id, and a metadata list of part statuses.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Svo;

public class SvoResponse
{
    [JsonPropertyName("id")] public string Id { get; set; }
}

/// <summary>
/// Shares the name Metadata with the Spd namespace type, so code importing both must qualify it.
/// </summary>
public class Metadata
{
    [JsonPropertyName("parts")] public List<PartStatus> Parts { get; set; }
}

public class PartStatus
{
}

public class SvoStatusResponse
{
    /// <summary>
    /// System.Text.Json reads this enum as a number unless a string converter is configured.
    /// </summary>
    [JsonPropertyName("status")] public Enums.BankStatus Status { get; set; }

    [JsonPropertyName("documentId")] public string DocumentId { get; set; }
}
