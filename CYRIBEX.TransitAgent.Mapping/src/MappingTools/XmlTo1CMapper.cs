/*
 * Loads the XML source into memory and runs the shared Mapper1C pipeline on its root element, so
 * configured paths are relative to that root.
 */
using System.IO;
using System.Xml.Linq;
using Serilog;
using ILogger = Serilog.ILogger;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools
{
    internal class XmlTo1CMapper : Mapper1C
    {
        internal XmlTo1CMapper(MapperFields mapperFields) : base(mapperFields) { }
        private static readonly ILogger Log = global::Serilog.Log.ForContext<XmlTo1CMapper>();
        public override void MapTo1CFormatParallel(Stream isoStream, Stream outputStream)
        {
            var doc = XDocument.Load(isoStream); // Загрузка файла iso
            var docWrapper = new XMLElementWrapper(doc.Root);
            base.MapTo1CFormatParallel(outputStream, docWrapper);
        }
    }
}
