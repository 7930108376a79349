/*
 * Parses the text of a SWIFT message into a tree of Section nodes and wraps it in one
 * SwiftDocumentReader. Split reads the whole stream, pulls out blocks 1 to 5 by their "{n:"
 * markers, and ProcessBlockSection turns each into a section; block 4 is further cut into its
 * ":tag:" fields. ProcessFieldSection then splits blocks 1 and 2, and the fields listed in
 * _sectionPatterns, into child sections named "1", "2" and so on after the groups of the matching
 * pattern. This is how reader paths such as "4:60F:3" reach a single part.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Readers;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Splitters.Swift
{
    public class SwiftDocumentSplitter : IDocumentSplitter
    {
        /// <summary>
        /// Field 28C, as in "00012/00003": group 1 is "00012" and group 2 is "/00003", whose slash
        /// TrimValue later removes.
        /// </summary>
        private const string FIELD_28C_PATTERN = "^(\\d{0,5})([\\/]\\d{0,5})?$";
        /// <summary>
        /// Balance fields: a one-letter mark, six digits, a three-letter currency and an amount
        /// with a decimal comma, stored as children "1" to "4".
        /// </summary>
        private const string FIELD_BALANCE_PATTERN = "^([A-Z]{1})(\\d{6})([A-Z]{3})([0-9,]{0,15})$";
        /// <summary>
        /// Field 61 splits into nine numbered groups; the last takes whatever follows a line break
        /// or space.
        /// </summary>
        private const string FIELD_61_PATTERN = "^(\\d{6})(\\d{4})?([CDR]{0,2})([A-Z]{1})?([0-9,]{0,15})([A-Z]{1}[A-Z0-9]{3})((?:(?![\\/]{2}).){0,16})([\\/]{2}.{0,16})?([\\n\\s].*)?$";
        private const string SECTION_1_PATTERN = "^([A-Z]{1})?(\\d{2})?(.{12})?(\\d{4})?(\\d{6})$";
        private const string SECTION_2_PATTERN = "^([A-Z]{1})?(\\d{3})?(\\d{4})?(\\d{6})?([A-Z]{4}[A-Z]{2}[0-9A-Z]{2}[0-9A-Z][0-9A-Z]{3})([0-9]{4})([0-9]{6})(\\d{6})?(\\d{4})?([A-Z]{1})$";
        private const string SECTION_ENTRY_PATTERN = ":(?<label>.*):(?<value>[^:]*)";

        /// <summary>
        /// Keys must match field labels exactly as they appear, case included; fields without an
        /// entry keep only their raw value.
        /// </summary>
        private readonly IReadOnlyDictionary<string, string> _sectionPatterns = new Dictionary<string, string>
        {
            { "1", SECTION_1_PATTERN },
            { "2", SECTION_2_PATTERN },
            { "28C", FIELD_28C_PATTERN },
            { "61", FIELD_61_PATTERN },
            { "60a", FIELD_BALANCE_PATTERN },
            { "60F", FIELD_BALANCE_PATTERN },
            { "62a", FIELD_BALANCE_PATTERN },
            { "62F", FIELD_BALANCE_PATTERN },
            { "64", FIELD_BALANCE_PATTERN }
        };

        public IEnumerable<IDocumentReader> Split(Stream source, Encoding encoding)
        {
            using StreamReader streamReader = new StreamReader(source, encoding);
            string message = streamReader.ReadToEnd();
            // The root keeps the whole message text as its value.
            Section root = new Section(nameof(root), message);
            for (var i = 1; i < 6; i++)
            {
                // Missing blocks are skipped, so the root's children follow block order with gaps.
                if (!message.Contains($"{{{i}:"))
                    continue;

                // Block text runs to the first "}" after the marker, so a block with nested braces
                // is cut at its first inner closing brace.
                string blockValue = message.Between($"{{{i}:", "}");
                Section section = ProcessBlockSection(i, blockValue.TrimValue(), root);
                root.Children.Add(section);
            }

            // The whole message yields a single reader.
            return new[]
            {
                new SwiftDocumentReader(root)
            };
        }

        private Section ProcessBlockSection(int block, string value, Section parent)
        {
            switch (block)
            {
                case 1:
                case 2:
                    return ProcessFieldSection(block.ToString(), value, parent);
                case 4:
                {
                    var section = new Section(block.ToString(), value, parent);
                    // Each match starts at a colon. The label runs to the last colon on that line,
                    // and the value runs to the next colon, across line breaks. So
                    // ":20:REF\n:25:ACC" gives fields 20 = "REF" and 25 = "ACC" once TrimValue
                    // drops the line break.
                    foreach (Match match in Regex.Matches(value, SECTION_ENTRY_PATTERN).Cast<Match>())
                    {
                        string label = match.Groups["label"].Value.Trim();
                        string fieldValue = match.Groups["value"].Value.TrimValue();
                        Section child = ProcessFieldSection(label, fieldValue, section);
                        section.Children.Add(child);
                    }
                    return section;
                }
                default:
                    // Blocks 3 and 5 keep their raw text and are not linked to a parent.
                    return new Section(block.ToString(), value);
            }
        }

        private Section ProcessFieldSection(string label, string value, Section parent)
        {
            var section = new Section(label, value.TrimValue(), parent);
            if (_sectionPatterns.TryGetValue(label, out string pattern))
            {
                IEnumerable<Section> sections = GetValues(value, pattern, section);
                section.Children.AddRange(sections);
            }

            return section;
        }

        private IEnumerable<Section> GetValues(string value, string pattern, Section parent)
        {
            var sections = new List<Section>();
            // Group 0 is the whole match and is skipped; the numbered groups become children in
            // order, each value trimmed. Singleline lets "." cross line breaks, which the trailing
            // part of field 61 relies on.
            foreach (Group group in Regex.Match(value, pattern, RegexOptions.Singleline)
                         .Groups.Values.Where(g =>
                             g.Name != "0")
                         .ToArray())
            {
                sections.Add(new Section(group.Name, group.Value.TrimValue(), parent));
            }

            return sections;
        }
    }
}
