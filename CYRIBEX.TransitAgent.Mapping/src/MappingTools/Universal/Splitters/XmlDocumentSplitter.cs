/*
 * Treats the whole XML stream as a single document decoded with the given encoding. The XDocument
 * is fully parsed before the method returns, so disposing the StreamReader, and with it the source
 * stream, leaves the one returned reader intact.
 */
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Readers;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Linq;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Splitters;

/// <summary>
/// An XML source is one document.
/// </summary>
internal class XmlDocumentSplitter : IDocumentSplitter
{
    public IEnumerable<IDocumentReader> Split(Stream source, Encoding encoding)
    {
        using var reader = new StreamReader(source, encoding);
        return new[] { new XmlDocumentReader(XDocument.Load(reader)) };
    }
}
