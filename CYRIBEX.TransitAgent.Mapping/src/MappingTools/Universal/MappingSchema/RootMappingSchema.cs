/*
 * Top-level object schema with a version and source and target formats; JSON ignores the
 * encodings, and the converter fills them in.
 */
using Newtonsoft.Json;
using System.Text;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema;

public class RootMappingSchema : ObjectMappingSchema
{
    public string? Version { get; set; }
    public MappingDocumentFormat SourceFormat { get; set; }
    public MappingDocumentFormat TargetFormat { get; set; }
    [JsonIgnore]
    public Encoding SourceEncoding { get; set; } = null!;
    [JsonIgnore]
    public Encoding TargetEncoding { get; set; } = null!;
}
