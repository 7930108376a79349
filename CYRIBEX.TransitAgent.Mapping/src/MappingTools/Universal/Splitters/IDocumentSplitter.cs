/*
 * Cuts one source stream, read with the given encoding, into several IDocumentReader instances;
 * internal to this assembly.
 */
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Readers;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Splitters;

internal interface IDocumentSplitter
{
    IEnumerable<IDocumentReader> Split(Stream source, Encoding encoding);
}
