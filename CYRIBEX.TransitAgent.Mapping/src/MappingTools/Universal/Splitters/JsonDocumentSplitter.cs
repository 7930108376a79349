using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Readers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Splitters;

/// <summary>
/// A JSON source is one document: its root object.
/// </summary>
internal class JsonDocumentSplitter : IDocumentSplitter
{
    public IEnumerable<IDocumentReader> Split(Stream source, Encoding encoding)
    {
        using var reader = new JsonTextReader(new StreamReader(source, encoding));
        // Date-like strings stay text, as written in the source.
        reader.DateParseHandling = DateParseHandling.None;
        return new[] { new JsonDocumentReader(JObject.Load(reader)) };
    }
}
