/*
 * Reads values from two flat key-value tables, a body and a header, where the path is a plain key
 * and array indexes play no part. Values are parsed from text into the requested type with fixed
 * formats.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema;
using ValueType = CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema.ValueType;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Readers
{
    public class OneCDocumentReader : IDocumentReader
    {
        private readonly IDictionary<string, string> _header;
        private readonly IDictionary<string, string> _body;

        public OneCDocumentReader(IDictionary<string, string> header, IDictionary<string, string> body)
        {
            _header = header;
            _body = body;
        }

        /// <summary>
        /// Every path counts as a one-element array, so array schemas read a single item.
        /// </summary>
        public int GetArrayLength(string path, IEnumerable<int> arrayIndexes)
        {
            return 1;
        }

        public object GetValue(string path, IEnumerable<int> arrayIndexes, ValueType type)
        {
            string value;
            // A key present in both tables takes the body's value.
            if (_body.ContainsKey(path))
                value = _body[path];
            else if (_header.ContainsKey(path))
                value = _header[path];
            else
                return null;

            // A blank value is absent for every type but String, which gives an empty string.
            if (type != ValueType.String && string.IsNullOrWhiteSpace(value))
                return null;

            switch (type)
            {
                case ValueType.String:
                    // Values are trimmed of surrounding white space.
                    if (!string.IsNullOrWhiteSpace(value))
                        return value.Trim();
                    return string.Empty;
                case ValueType.Number:
                    // Parsing throws on malformed values instead of returning null.
                    return decimal.Parse(value, CultureInfo.InvariantCulture);
                case ValueType.Integer:
                    return long.Parse(value);
                case ValueType.Boolean:
                    // bool.Parse accepts only the words true and false, in any case; "1" or "yes"
                    // throws FormatException.
                    return bool.Parse(value);
                case ValueType.DateTime:
                    // Date-times must be day, month and four-digit year separated by dots, then a
                    // 24-hour time with seconds; anything else throws FormatException.
                    return DateTime.ParseExact(value, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                case ValueType.Time:
                    return DateTime.ParseExact(value, "HH:mm:ss", CultureInfo.InvariantCulture);
                case ValueType.Date:
                    return DateTime.ParseExact(value, "dd.MM.yyyy", CultureInfo.InvariantCulture);
            }

            // The Null type and any unlisted type read as null.
            return null;
        }
    }
}
