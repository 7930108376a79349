/*
 * Collects one text line per written value in a list and turns the list into bytes on request.
 * Callers make the IDocumentWriter calls in document order and then call SaveToByteArray, so each
 * instance builds one document. The value schema's type picks the line form: the date and time
 * types use fixed patterns, and the other types use invariant formatting.
 */
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema;
using System;
using System.Collections.Generic;
using System.Text;
using ValueType = CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema.ValueType;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Writers
{
    /// <summary>
    /// Writes 1C lines as "name=value"; structure calls add nothing, so nesting is flattened.
    /// </summary>
    public class OneCDocumentWriter : IDocumentWriter
    {
        /// <summary>
        /// Lines are kept in call order and never cleared, so a later SaveToByteArray call also
        /// includes every earlier line.
        /// </summary>
        private readonly IList<string> _document = new List<string>();

        public byte[] SaveToByteArray(Encoding encoding)
        {
            // Lines are joined with no newline after the last one.
            return encoding.GetBytes(string.Join(Environment.NewLine, _document));
        }

        public void BeginObject(string name, ObjectMappingSchema schema)
        {
        }

        public void EndObject(string name, ObjectMappingSchema schema)
        {
        }

        public void BeginArray(string name, ArrayMappingSchema schema)
        {
        }

        public void EndArray(string name, ArrayMappingSchema schema)
        {
        }

        public void WriteValue(string name, object value, ValueMappingSchema schema)
        {
            switch (schema.Type)
            {
                case ValueType.Null:
                    // A Null-typed value writes the bare name with no "=".
                    _document.Add(name);
                    break;
                case ValueType.DateTime:
                    WriteDateTime(name, value, "dd.MM.yyyy HH:mm:ss");
                    break;
                case ValueType.Date:
                    WriteDateTime(name, value, "dd.MM.yyyy");
                    break;
                case ValueType.Time:
                    WriteDateTime(name, value, "HH:mm:ss");
                    break;
                default:
                    // With invariant formatting, a decimal 12.5 named Sum is written as "Sum=12.5"
                    // with a dot whatever the current culture; a null value gives "Sum=".
                    _document.Add(FormattableString.Invariant($"{name}={value}"));
                    break;
            }
        }

        private void WriteDateTime(string name, object value, string format)
        {
            // A missing date writes only the name, the same as a Null-typed value.
            if (value == null)
            {
                _document.Add(name);
                return;
            }

            // A non-null value must be a DateTime or the cast throws; the formatting uses the
            // current culture.
            var dateTime = (DateTime)value;
            _document.Add($"{name}={dateTime.ToString(format)}");
        }

        public void WriteAttribute(string name, object value, ValueMappingSchema valueSchema)
        {
            // This line format has no attributes, so any schema that maps a value to an attribute
            // fails when written with this writer.
            throw new NotSupportedException();
        }

        public void BeginValue(string name, ValueMappingSchema schema)
        {
        }

        public void EndValue(string name, ValueMappingSchema schema)
        {
        }
    }
}
