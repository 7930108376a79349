/*
 * Describes one node of a mapping schema tree: value limits, optional attribute sub-schemas, and a
 * name, required flag and parent link that are not serialized. GetFullPath climbs the Parent links
 * to build a dotted path, giving array ancestors indexes taken from the caller's list.
 */
using System.Collections;
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema;

public class MappingSchema
{
    public string? Title { get; set; }
    public string? Description { get; set; }
    public bool? PreserveEmpty { get; set; }
    public int? MinLength { get; set; }
    public int? MaxLength { get; set; }
    public string? Pattern { get; set; }
    public IDictionary<string, MappingSchema>? Attributes { get; set; }
    [JsonIgnore]
    public bool IsRequired { get; set; }
    [JsonIgnore]
    public string? ElementName { get; set; }
    [JsonIgnore]
    public MappingSchema? Parent { get; internal set; }

    /// <summary>
    /// Builds a display path from the root down, consuming array indexes innermost first. The
    /// root's name "$" starts the path.
    /// </summary>
    public string GetFullPath(IList<int> arrayIndexes)
    {
        string path = "";
        // The Stack constructor pushes in list order, so Pop returns the last index first. With
        // indexes [0, 2], $ → A (array) → B (array) → x gives "$.A[1].B[3].x".
        Stack indexes = new Stack(arrayIndexes.ToArray());
        var current = this;
        while (current != null)
        {
            if (current == this)
            {
                // The starting node never takes an index, even when it is an array.
                path = current.ElementName!;
            }
            else
            {
                if (current is ArrayMappingSchema && indexes.Count > 0
                                                  && indexes.Pop() is int index)
                {
                    // Indexes are shown 1-based, matching the XPath form.
                    path = $"{current.ElementName}[{index + 1}]." + path;
                }
                else
                {
                    // Non-array ancestors, and arrays once the indexes run out, get no bracket.
                    path = current.ElementName + "." + path;
                }
            }

            current = current.Parent;
        }

        return path;
    }
}
