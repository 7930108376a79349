namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal;

/// <summary>
/// A parameter the schema takes from its source: its title and its path in the source document.
/// </summary>
public class ReplaceAttributeDto
{
    public string Title { get; set; } = null!;
    public string Path { get; set; } = null!;
}
