using System.Collections.Generic;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools
{
    /// <summary>
    /// A common view over XML and JSON sources so field rules can query either with path strings.
    /// Uniform access to a source element by path, independent of the document format.
    /// </summary>
    public interface IElementWrapper
    {
        IElementWrapper GetPathElement(string path);

        IEnumerable<IElementWrapper> GetPathElements(string path);

        string Value { get; }
    }
}
