using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Readers;
using ValueType = CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema.ValueType;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.ValueProvider;

/// <summary>
/// Source of a leaf value: a path in the source document, a constant or a script.
/// </summary>
public abstract class ValueProvider
{
    public abstract object? GetValue(IDocumentReader reader, IList<int> arrayIndexes, ValueType type);
}
