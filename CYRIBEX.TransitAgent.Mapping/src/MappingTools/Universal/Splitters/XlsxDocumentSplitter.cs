using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Readers;
using NPOI.XSSF.UserModel;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Splitters;

/// <summary>
/// An Office Open XML workbook is one document; the encoding is not used.
/// </summary>
internal class XlsxDocumentSplitter : IDocumentSplitter
{
    public IEnumerable<IDocumentReader> Split(Stream source, Encoding encoding)
    {
        return new[] { new XlsDocumentReader(new XSSFWorkbook(source)) };
    }
}
