/*
 * Turns a RequestData into XML bytes written through a windows-1251 StreamWriter. Create writes
 * the declaration and, if wrapping is on, opens the SOAP envelope and body. It then writes an
 * NS1-prefixed root in the "urn:" namespace and one typed element per field. Last, it closes the
 * root and then the envelope, in reverse order. The xsd and xsi prefixes used in each field's
 * xsi:type attribute are declared on the envelope, or on the root when there is no envelope.
 */
using System;
using System.IO;
using System.Xml;

namespace CYRIBEX.TransitAgent.Integration.VtbMsb.Model.Requests
{
    public static class RequestFactory
    {
        private const string RootAttr = "Envelope";
        private const string EnvelopePrefix = "SOAP-ENV";
        private const string EncodingPrefix = "SOAP-ENC";

        public static byte[] Create(RequestData data)
        {
            using var stream = new MemoryStream();
            // Text goes into the memory stream through a windows-1251 StreamWriter. Output is
            // indented one space per level with CRLF line breaks.
            using var xmlWriter = XmlWriter.Create(
                new StreamWriter(stream, Encodings.WinEncoding),
                new XmlWriterSettings
                {
                    Indent = true,
                    IndentChars = " ",
                    NewLineChars = "\r\n",
                    NewLineHandling = NewLineHandling.None,
                    Encoding = Encodings.WinEncoding
                });

            xmlWriter.WriteStartDocument();

            if (data.WrapSoapEnvelope)
            {
                StartSoapEnvelope(xmlWriter);
            }

            // For example, RootName "R" with Namespace "N" gives <NS1:R xmlns:NS1="urn:N">. A null
            // Namespace gives just "urn:".
            xmlWriter.WriteStartElement("NS1", data.RootName, "urn:" + data.Namespace);

            if (!data.WrapSoapEnvelope)
            {
                // Without the envelope the root declares the prefixes of the fields' xsi:type.
                xmlWriter.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
                xmlWriter.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
            }

            foreach (var field in data.Fields)
            {
                WriteField(xmlWriter, field);
            }

            // The root has to close before EndSoapEnvelope closes Body and Envelope, or the
            // nesting breaks.
            xmlWriter.WriteEndElement();

            if (data.WrapSoapEnvelope)
            {
                EndSoapEnvelope(xmlWriter);
            }

            xmlWriter.WriteEndDocument();
            // The writers buffer text, so without this flush ToArray would miss the tail of the
            // document.
            xmlWriter.Flush();

            // The bytes are copied out here, before the using declarations dispose the writer and
            // the stream.
            return stream.ToArray();
        }

        /// <summary>
        /// Writes one field as an element named after the field, carrying
        /// xsi:type="xsd:&lt;type&gt;", with Value converted through ToString.
        /// </summary>
        private static void WriteField(XmlWriter writer, RequestField field)
        {
            writer.WriteStartElement(field.Name);
            // The "xsi" prefix resolves to its declaration on the SOAP envelope, or on the root
            // element when there is no envelope.
            writer.WriteAttributeString("xsi", "type", null, $"xsd:{Map(field.Type)}");

            // CDATA leaves markup characters in the value unescaped. WriteString escapes them
            // instead.
            if (field.IsCData)
            {
                writer.WriteCData(field.Value?.ToString());
            }
            else
            {
                writer.WriteString(field.Value?.ToString());
            }

            writer.WriteEndElement();
            writer.Flush();
        }

        /// <summary>
        /// Maps the enum to an XML Schema type name, for example Integer to "int". Any value
        /// outside the three cases throws NotImplementedException.
        /// </summary>
        private static string Map(XsiType type)
        {
            return type switch
            {
                XsiType.String => "string",
                XsiType.Integer => "int",
                XsiType.Date => "date",
                _ => throw new NotImplementedException()
            };
        }

        /// <summary>
        /// Opens SOAP-ENV:Envelope, declaring the envelope, xsd, xsi and SOAP-ENC namespaces. It
        /// then opens Body with the SOAP encoding style. Both elements stay open for the root to
        /// nest inside.
        /// </summary>
        private static void StartSoapEnvelope(XmlWriter writer)
        {
            writer.WriteStartElement(EnvelopePrefix, RootAttr, "http://schemas.xmlsoap.org/soap/envelope/");
            writer.WriteAttributeString("xmlns", EnvelopePrefix, null, "http://schemas.xmlsoap.org/soap/envelope/");
            writer.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
            writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
            writer.WriteAttributeString("xmlns", EncodingPrefix, null, "http://schemas.xmlsoap.org/soap/encoding/");
            writer.WriteStartElement(EnvelopePrefix, "Body", "http://schemas.xmlsoap.org/soap/envelope/");
            writer.WriteAttributeString(EnvelopePrefix, "encodingStyle", null, "http://schemas.xmlsoap.org/soap/encoding/");
        }

        /// <summary>
        /// Closes Body and then Envelope. This must run after the root's end element.
        /// </summary>
        private static void EndSoapEnvelope(XmlWriter writer)
        {
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }
}
