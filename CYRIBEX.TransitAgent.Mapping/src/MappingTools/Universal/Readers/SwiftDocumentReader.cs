/*
 * Reads values from a tree of Section nodes built from a SWIFT message, addressing them by
 * colon-separated labels such as "4:61[2]:5". Both public methods first fill "[*]" wildcards with
 * the caller's indexes and then walk the tree from the root, one label per segment. GetValue
 * converts the text of the node it reaches, and GetArrayLength counts the sections at the first
 * wildcard still left.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Splitters.Swift;
using ValueType = CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema.ValueType;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Readers
{
    public class SwiftDocumentReader : IDocumentReader
    {
        /// <summary>
        /// Splits a path into labels, one tree level each.
        /// </summary>
        private const char SEPARATOR = ':';
        private readonly Section _root;

        public SwiftDocumentReader(Section root)
        {
            _root = root;
        }

        public int GetArrayLength(string path, IEnumerable<int> arrayIndexes)
        {
            path = ApplyArrayIndexes(path, arrayIndexes);
            string[] names = path.Split(SEPARATOR);
            Section section = _root;
            foreach (string name in names)
            {
                if (section is null)
                    break;

                // The first wildcard still unfilled marks the array being measured: for "4:61[*]"
                // the count is the number of "61" sections under block 4.
                if (name.Contains("[*]"))
                {
                    string label = name.ClearIndex();
                    return section[label]?.Length ?? 0;
                }
                
                // Segments with an index already applied follow that section; those without one
                // follow the first section of that label.
                Match match = Regex.Match(name, @"\[(?<index>\d+)\]");
                section = section[name.ClearIndex()]
                    ?.ApplyIndex(match.Success ? int.Parse(match.Groups["index"].Value) : 0);
            }

            // A path with no wildcard left, or one that leaves the tree first, has no array to
            // count.
            return 0;
        }

        public object GetValue(string path, IEnumerable<int> arrayIndexes, ValueType type)
        {
            path = ApplyArrayIndexes(path, arrayIndexes);
            Section section = GetSection(path);
            return SectionValueToObject(section, type);
        }

        private Section GetSection(string path)
        {
            Section section = _root;
            string[] names = path.Split(SEPARATOR);
            foreach (string name in names)
            {
                // A segment without brackets takes the first section with its label.
                int index = 0;
                string label = name;
                Match match = Regex.Match(name, @"\[(?<index>\d*)\]");
                if (match.Success)
                {
                    label = name.ClearIndex();
                    index = int.Parse(match.Groups["index"].Value);
                }

                // The label lookup yields an array of sections and the index picks one; a missing
                // label or an index past the end stops the walk with null.
                section = section[label]?.ApplyIndex(index);
                if (section is null)
                    return null;
            }

            return section;
        }

        /// <summary>
        /// Each index replaces the first remaining "[*]", filling wildcards from left to right.
        /// </summary>
        private static string ApplyArrayIndexes(string path, IEnumerable<int> arrayIndexes)
        {
            Regex re = new Regex(Regex.Escape("[*]"));
            foreach (int idx in arrayIndexes)
            {
                path = re.Replace(path, $"[{idx}]", 1);
            }

            return path;
        }

        private static object SectionValueToObject(Section section, ValueType type)
        {
            // A missing node or blank text reads as null for every type.
            if (string.IsNullOrWhiteSpace(section?.Value))
                return null;

            var culture = CultureInfo.InvariantCulture;
            string value = section.Value;
            switch (type)
            {
                    case ValueType.String:
                        return value;
                    case ValueType.Number:
                        // Decimal commas are turned into points first, so "1234,56" reads as
                        // 1234.56.
                        return decimal.Parse(value.Replace(',', '.'), culture);
                    case ValueType.Integer:
                        return long.Parse(value, culture);
                    case ValueType.DateTime:
                    case ValueType.Date:
                    case ValueType.Time:
                        // All three date types use a six-digit year, month and day with a
                        // two-digit year and no time part, so Time reads as midnight of that date.
                        return DateTime.ParseExact(value, "yyMMdd", culture);
            }

            // Boolean, Null and other types read as null.
            return null;
        }
    }
}
