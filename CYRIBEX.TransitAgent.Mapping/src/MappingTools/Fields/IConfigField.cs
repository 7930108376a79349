/*
 * Reads a string from a wrapped element by try-pattern, with NewLine and Optional flags.
 */
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Mapper;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Fields;

public interface IConfigField
{
	bool TryGetValue(IElementWrapper element, out string result);
	bool NewLine { get; set; }
	bool Optional { get; set; }
}
