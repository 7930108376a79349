using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Readers;
using ValueType = CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema.ValueType;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.ValueProvider;

/// <summary>
/// Reads the value at Path from the source document, with the current array indexes.
/// </summary>
public class PathValueProvider : ValueProvider
{
    public string Path { get; }

    public PathValueProvider(string? path)
    {
        Path = path!;
    }

    public override object? GetValue(IDocumentReader reader, IList<int> arrayIndexes, ValueType type) =>
        reader.GetValue(Path, arrayIndexes, type);
}
