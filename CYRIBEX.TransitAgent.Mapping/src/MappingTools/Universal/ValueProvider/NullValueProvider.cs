using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Readers;
using ValueType = CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema.ValueType;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.ValueProvider;

/// <summary>
/// Gives no value; used by null-typed leaves such as 1C section marker lines.
/// </summary>
public class NullValueProvider : ValueProvider
{
    public override object? GetValue(IDocumentReader reader, IList<int> arrayIndexes, ValueType type) => null;
}
