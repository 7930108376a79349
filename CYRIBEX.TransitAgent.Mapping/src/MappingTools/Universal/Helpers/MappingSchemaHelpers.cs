using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.ValueProvider;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Helpers;

/// <summary>
/// Look-ups over a schema tree. The parameters a schema takes from its source are its leaves that
/// read a path: each gives the source path and the leaf's title.
/// </summary>
public static class MappingSchemaHelpers
{
    public static IEnumerable<ReplaceAttributeDto> GetAllReplaces(RootMappingSchema schema)
    {
        return GetLeaves(schema)
            .Where(l => l.ValueProvider is PathValueProvider)
            .Select(l => new ReplaceAttributeDto
            {
                Title = l.Title ?? l.Description ?? l.ElementName!,
                Path = ((PathValueProvider)l.ValueProvider!).Path
            });
    }

    /// <summary>
    /// Finds the first leaf named <paramref name="attribute"/> that reads a path; path and title
    /// are null when there is none.
    /// </summary>
    public static bool TryFindPath(RootMappingSchema schema, string attribute, out string path, out string title)
    {
        var leaf = GetLeaves(schema)
            .FirstOrDefault(l => l.ElementName == attribute && l.ValueProvider is PathValueProvider);
        path = (leaf?.ValueProvider as PathValueProvider)?.Path!;
        title = (leaf?.Title ?? leaf?.Description)!;
        return leaf != null;
    }

    private static IEnumerable<ValueMappingSchema> GetLeaves(MappingSchema.MappingSchema schema)
    {
        var children = (schema.Attributes?.Values ?? Enumerable.Empty<MappingSchema.MappingSchema>())
            .Concat((schema as ObjectMappingSchema)?.Properties?.Values ?? Enumerable.Empty<MappingSchema.MappingSchema>());
        if (schema is ArrayMappingSchema array)
            children = children.Append(array.Items);

        return (schema is ValueMappingSchema value ? new[] { value } : Enumerable.Empty<ValueMappingSchema>())
            .Concat(children.SelectMany(GetLeaves));
    }
}
