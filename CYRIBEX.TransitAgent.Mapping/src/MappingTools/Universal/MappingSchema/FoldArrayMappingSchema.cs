/*
 * Array schema read from a "foldarray" node; it adds no members.
 */
namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema;

public class FoldArrayMappingSchema : ArrayMappingSchema
{
}
