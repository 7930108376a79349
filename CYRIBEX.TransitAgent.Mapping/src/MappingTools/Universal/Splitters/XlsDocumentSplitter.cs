using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Readers;
using NPOI.HSSF.UserModel;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Splitters;

/// <summary>
/// An Excel 97-2003 workbook is one document; the encoding is not used.
/// </summary>
internal class XlsDocumentSplitter : IDocumentSplitter
{
    public IEnumerable<IDocumentReader> Split(Stream source, Encoding encoding)
    {
        return new[] { new XlsDocumentReader(new HSSFWorkbook(source)) };
    }
}
