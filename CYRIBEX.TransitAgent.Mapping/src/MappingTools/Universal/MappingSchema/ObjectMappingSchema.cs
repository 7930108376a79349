/*
 * Object node whose named child schemas sit in an optional Properties map.
 */
namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema;

public class ObjectMappingSchema : MappingSchema
{
    public IDictionary<string, MappingSchema>? Properties { get; set; }
}
