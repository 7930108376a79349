using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Fields;

/// <summary>
/// A field with a fixed value taken from the "Const" key of the config.
/// </summary>
public class ConstField : IConfigField
{
	[JsonProperty("Const")]
	public string? ConstValue { get; set; }
	public bool NewLine { get; set; }
	public bool Optional { get; set; }

	public bool TryGetValue(IElementWrapper element, out string result)
	{
		result = ConstValue!;
		return result is not null;
	}
}
