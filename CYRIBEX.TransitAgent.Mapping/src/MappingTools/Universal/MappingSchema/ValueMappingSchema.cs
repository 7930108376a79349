/*
 * Leaf node: the value type to produce and the provider that supplies the value.
 */
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.ValueProvider;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema;

public class ValueMappingSchema : MappingSchema
{
    public ValueProvider.ValueProvider? ValueProvider { get; set; }
    public ValueType Type { get; set; }
}
