/*
 * Loads a JSON source into memory, wraps its root and passes it to the shared Mapper1C pipeline
 * that writes the 1C exchange file.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System.IO;
using ILogger = Serilog.ILogger;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools
{
    internal class JsonTo1CMapper : Mapper1C
    {
        internal JsonTo1CMapper(MapperFields mapperFields) : base(mapperFields) { }
        private static readonly ILogger Log = global::Serilog.Log.ForContext<JsonTo1CMapper>();
        public override void MapTo1CFormatParallel(Stream isoStream, Stream outputStream)
        {
            JToken sourceDocument;
            
            // Disposing the readers also closes isoStream, which is fine because the whole
            // document is read before mapping starts.
            using (var reader = new StreamReader(isoStream))
            using (var jsonReader = new JsonTextReader(reader))
            {
                // Keeps date-like strings as their raw text, so fields copy them as written
                // instead of as reparsed and reformatted DateTime values.
                jsonReader.DateParseHandling = DateParseHandling.None;
                sourceDocument = JToken.ReadFrom(jsonReader);
            }

            var sourceDocumentWrapper = new JsonElementWrapper(sourceDocument);
            MapTo1CFormatParallel(outputStream, sourceDocumentWrapper);
        }
    }
}
