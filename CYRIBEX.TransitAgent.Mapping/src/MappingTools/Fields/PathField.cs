using System;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Fields;

/// <summary>
/// A field read from the source element by the path in the "Path" key (XPath for XML, JSONPath for
/// JSON sources).
/// </summary>
public class PathField : IConfigField
{
	public string Path { get; set; } = null!;
	public bool NewLine { get; set; }
	public bool Optional { get; set; }

	public bool TryGetValue(IElementWrapper element, out string result)
	{
		try
		{
			result = element.GetPathElement(Path).Value;
		}
		catch (Exception)
		{
			// A path that selects an object or array has no text value.
			result = null!;
		}

		return result is not null;
	}
}
