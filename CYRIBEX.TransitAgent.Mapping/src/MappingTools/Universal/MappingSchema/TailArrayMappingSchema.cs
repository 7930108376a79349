/*
 * Array schema read from a "tailarray" node; it adds no members.
 */
namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema;

public class TailArrayMappingSchema : ArrayMappingSchema
{
}
