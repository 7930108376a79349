/*
 * Reads typed values from a JSON object by JSONPath. Before each read, the "[*]" wildcards in the
 * path are filled from left to right with the caller's array indexes. The constructor stores the
 * object, and each read rewrites the path with ApplyArrayIndexes and then selects tokens. A single
 * hit is converted by JValueToObject, while several hits are summed or concatenated for the
 * numeric and string types.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema;
using ValueType = CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema.ValueType;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Readers
{
    public class JsonDocumentReader : IDocumentReader
    {
        private readonly JObject _document;

        public JsonDocumentReader(JObject document)
        {
            _document = document;
        }

        public int GetArrayLength(string path, IEnumerable<int> arrayIndexes)
        {
            // Wildcards left unfilled, when there are fewer indexes than "[*]" markers, stay in
            // the path, so the count covers every element they match.
            path = ApplyArrayIndexes(path, arrayIndexes);
            IEnumerable<JToken> tokens = _document.SelectTokens(path);
            return tokens?.Count() ?? 0;
        }

        public object GetValue(string path, IEnumerable<int> arrayIndexes, ValueType type)
        {
            path = ApplyArrayIndexes(path, arrayIndexes);
            IEnumerable<JToken> result = _document.SelectTokens(path);
            if (!result.Any())
                return null;

            // Several matches can come from an unfilled wildcard: Integer hits 2 and 3 give 5, and
            // String hits "ab" and "cd" give "abcd". Other types fall through and use only the
            // first match.
            if (result.Count() > 1)
            {
                switch (type)
                {
                    case ValueType.Integer:
                        // Non-value tokens are skipped, and blank values read as null are skipped by
                        // the nullable sum.
                        return result.OfType<JValue>().Sum(t => (long?)JValueToObject(t, type));
                    case ValueType.Number:
                        return result.OfType<JValue>().Sum(t => (decimal?)JValueToObject(t, type));
                    case ValueType.String:
                        return string.Join(string.Empty, result.OfType<JValue>().Select(t => JValueToObject(t, type)));
                }
            }

            JToken actual = result.First();
            // Objects and arrays have no scalar value, so they read as null.
            if (actual is not JValue jValue)
                return null;

            return JValueToObject(jValue, type);
        }

        /// <summary>
        /// Each index replaces only the first remaining "[*]": "$.a[*].b[*]" with indexes 2 and 0
        /// becomes "$.a[2].b[0]". Extra indexes leave the path unchanged.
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

        /// <summary>
        /// Blank text reads as null for every type. Other values go through Newtonsoft's explicit
        /// conversions, which throw when the value cannot be converted. Boolean also accepts the
        /// strings "0" and "1", and Date, Time and DateTime all give a DateTime.
        /// </summary>
        public static object JValueToObject(JValue jValue, ValueType type)
        {
            var actual = jValue.ToString(CultureInfo.InvariantCulture);
            if (string.IsNullOrWhiteSpace(actual))
            {
                return null;
            }

            return type switch
            {
                ValueType.String => actual,
                ValueType.Number => (decimal?)jValue,
                ValueType.Integer => (long?)jValue,
                ValueType.Boolean => jValue.Value is string str ? str switch
                {
                    "0" => false,
                    "1" => true, 
                    _ => (bool?)jValue 
                } : (bool?)jValue,
                ValueType.DateTime => (DateTime?)jValue,
                ValueType.Date => (DateTime?)jValue,
                ValueType.Time => (DateTime?)jValue,
                ValueType.Null => null,
                _ => null
            };
        }
    }
}
