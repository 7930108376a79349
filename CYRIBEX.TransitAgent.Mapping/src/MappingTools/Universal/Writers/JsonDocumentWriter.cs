/*
 * Builds a JObject from begin/end and value calls by keeping a stack of open containers; each new
 * node is added to the container on top, as a named property in an object or as an element in an
 * array. The first BeginObject becomes Document and sets the default for keeping empty nodes.
 * Without that setting, empty values are skipped and objects left empty are removed from their
 * parent.
 */
using Newtonsoft.Json.Linq;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using ValueType = CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema.ValueType;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Writers
{
    public class JsonDocumentWriter : IDocumentWriter
    {
        /// <summary>
        /// Top is the container now being filled; each Begin call pushes and each End call pops.
        /// </summary>
        private readonly Stack<JContainer> _elements = new();

        private bool _preserveEmptyNodes;

        public JObject Document { get; private set; }

        public byte[] SaveToByteArray(Encoding encoding)
        {
            return encoding.GetBytes(Document.ToString());
        }

        public void BeginObject(string name, ObjectMappingSchema schema)
        {
            var newElement = new JObject();

            if (_elements.Any())
            {
                var current = _elements.Peek();
                (current as JObject)?.Add(new JProperty(name, newElement));
                (current as JArray)?.Add(newElement);
            }
            else
            {
                Document = newElement;
                // Read only from the root object's schema; it becomes the default for the whole
                // document.
                _preserveEmptyNodes = schema.PreserveEmpty ?? false;
            }

            _elements.Push(newElement);
        }

        public void EndObject(string name, ObjectMappingSchema schema)
        {
            var element = _elements.Pop();

            // Only objects held by a property are pruned: an empty object inside an array stays,
            // as do empty arrays. For example, BeginObject("payer") then EndObject("payer") with
            // nothing written removes "payer" from its parent.
            if (!_preserveEmptyNodes && !element.HasValues && element.Parent?.Type == JTokenType.Property)
            {
                element.Parent.Remove();
            }
        }

        public void BeginArray(string name, ArrayMappingSchema schema)
        {
            var newElement = new JArray();

            // Peek throws on an empty stack, so an array cannot be the root and must follow a
            // BeginObject.
            var current = _elements.Peek();
            (current as JObject)?.Add(new JProperty(name, newElement));
            (current as JArray)?.Add(newElement);

            _elements.Push(newElement);
        }

        public void EndArray(string name, ArrayMappingSchema schema)
        {
            _elements.Pop();
        }

        public void WriteValue(string name, object value, ValueMappingSchema schema)
        {
            var current = _elements.Peek();
            // A per-value PreserveEmpty overrides the document default.
            var preserveEmpty = schema.PreserveEmpty ?? _preserveEmptyNodes;

            if (string.IsNullOrWhiteSpace(value?.ToString()) && !preserveEmpty)
            {
                return;
            }

            if (schema.Type == ValueType.Date)
            {
                // Date values are written as text such as "2024-03-05"; a value that is not a
                // DateTime becomes null here.
                value = (value as DateTime?)?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            }

            var newElement = new JValue(value);

            (current as JObject)?.Add(new JProperty(name, newElement));
            (current as JArray)?.Add(newElement);
        }

        public void WriteAttribute(string name, object value, ValueMappingSchema valueSchema)
        {
            // JSON has no attributes, so attribute writes throw.
            throw new NotSupportedException();
        }

        /// <summary>
        /// No-op: WriteValue already creates the whole value node.
        /// </summary>
        public void BeginValue(string name, ValueMappingSchema schema)
        {
        }

        public void EndValue(string name, ValueMappingSchema schema)
        {
        }
    }
}
