using System.Collections.Generic;
using System.Linq;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Splitters.Swift
{
    /// <summary>
    /// A node of the statement message tree: a block, a field or a part of a field, with its label
    /// and text.
    /// </summary>
    public class Section
    {
        public string Label { get; }
        public string Value { get; }
        public Section? Parent { get; }
        public List<Section> Children { get; } = new();

        public Section(string label, string value, Section? parent = null)
        {
            Label = label;
            Value = value;
            Parent = parent;
        }

        /// <summary>
        /// The children with the given label, in message order.
        /// </summary>
        public Section[] this[string label] => Children.Where(c => c.Label == label).ToArray();
    }
}
