/*
 * Array node: its source path, the item element name, and the schema each item follows.
 */
namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema;

public class ArrayMappingSchema : MappingSchema
{
    public string Path { get; set; } = null!;
    public string ItemElementName { get; set; } = null!;
    public MappingSchema Items { get; set; } = null!;
}
