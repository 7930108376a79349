using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using ValueType = CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema.ValueType;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Writers
{
    /// <summary>
    /// Writes an XML document: the root schema is the document, objects and values are elements,
    /// attributes are attributes. An array with an ItemElementName other than its own name is a
    /// wrapper element holding one element per item, otherwise its items are written straight into
    /// the enclosing element. An "xmlns" attribute puts the element and the elements below it in
    /// that namespace. Empty values and empty objects are left out unless PreserveEmpty says to keep
    /// them, as in the JSON writer.
    /// </summary>
    public class XmlStringDocumentWriter : IDocumentWriter
    {
        private readonly Encoding _encoding;
        private readonly XDocument _document = new();
        private readonly Stack<XContainer> _elements = new();
        private bool _preserveEmptyNodes;

        public XmlStringDocumentWriter(Encoding encoding)
        {
            _encoding = encoding;
        }

        public byte[] SaveToByteArray(Encoding encoding)
        {
            using var stream = new MemoryStream();
            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = encoding ?? _encoding, Indent = true }))
            {
                _document.Save(writer);
            }

            return stream.ToArray();
        }

        public void BeginObject(string name, ObjectMappingSchema schema)
        {
            if (_elements.Count == 0)
            {
                _elements.Push(_document);
                _preserveEmptyNodes = schema.PreserveEmpty ?? false;
                return;
            }

            _elements.Push(AddElement(name));
        }

        public void EndObject(string name, ObjectMappingSchema schema)
        {
            if (_elements.Pop() is XElement element && !(schema.PreserveEmpty ?? _preserveEmptyNodes) &&
                !element.HasElements && !element.HasAttributes)
            {
                element.Remove();
            }
        }

        public void BeginArray(string name, ArrayMappingSchema schema)
        {
            _elements.Push(schema.ItemElementName == null || schema.ItemElementName == name
                ? _elements.Peek()
                : AddElement(name));
        }

        public void EndArray(string name, ArrayMappingSchema schema)
        {
            _elements.Pop();
        }

        public void BeginValue(string name, ValueMappingSchema schema)
        {
            _elements.Push(AddElement(name));
        }

        public void WriteValue(string name, object value, ValueMappingSchema schema)
        {
            var element = (XElement)_elements.Peek();
            var text = ToXmlString(value, schema.Type);
            if (string.IsNullOrWhiteSpace(text) && !(schema.PreserveEmpty ?? _preserveEmptyNodes) && !element.HasAttributes)
            {
                element.Remove();
                return;
            }

            element.Value = text ?? string.Empty;
        }

        public void EndValue(string name, ValueMappingSchema schema)
        {
            _elements.Pop();
        }

        public void WriteAttribute(string name, object value, ValueMappingSchema valueSchema)
        {
            var element = (XElement)_elements.Peek();
            var text = ToXmlString(value, valueSchema.Type);
            if (name == "xmlns")
            {
                // Attributes come before the children, so these take the namespace from this element.
                element.Name = XNamespace.Get(text ?? string.Empty) + element.Name.LocalName;
                return;
            }

            if (text != null)
                element.SetAttributeValue(name, text);
        }

        private XElement AddElement(string name)
        {
            var parent = _elements.Peek();
            var element = new XElement(((parent as XElement)?.Name.Namespace ?? XNamespace.None) + name);
            parent.Add(element);
            return element;
        }

        private static string? ToXmlString(object? value, ValueType type) => value switch
        {
            null => null,
            DateTime date when type == ValueType.Date => date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            DateTime time when type == ValueType.Time => time.ToString("HH:mm:ss", CultureInfo.InvariantCulture),
            DateTime dateTime => dateTime.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture),
            bool b => b ? "true" : "false",
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            _ => value.ToString()
        };
    }
}
