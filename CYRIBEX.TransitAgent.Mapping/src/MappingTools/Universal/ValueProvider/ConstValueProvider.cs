using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Readers;
using ValueType = CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema.ValueType;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.ValueProvider;

/// <summary>
/// Gives the constant of the schema, already converted to the leaf type.
/// </summary>
public class ConstValueProvider : ValueProvider
{
    private readonly object? _value;

    public ConstValueProvider(object? value)
    {
        _value = value;
    }

    public override object? GetValue(IDocumentReader reader, IList<int> arrayIndexes, ValueType type) => _value;
}
