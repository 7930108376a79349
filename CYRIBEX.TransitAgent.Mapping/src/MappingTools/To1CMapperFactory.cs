using System;
using System.IO;
using Newtonsoft.Json;
using Serilog;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools
{
    using ILogger = global::Serilog.ILogger;

    /// <summary>
    /// Implements creation of mappers for converting
    /// input documents to 1C format documents
    /// using data from configuration json.<br/>
    /// Supported input documents: <see cref="XmlTo1CMapper"/>, <see cref="JsonTo1CMapper"/>.
    /// </summary>
    public static class To1CMapperFactory
    {
        /// <summary>
        /// Creates an instance of a class by data from a configuration json file.
        /// </summary>
        /// <param name="converterConfigFilePath">The specified path to configuration json file.</param>
        /// <returns>A <see cref="Mapper1C"/> instance.</returns>
        public static Mapper1C CreateMapper(string converterConfigFilePath)
        {
            try
            {
                var converterConfig =
                    JsonConvert.DeserializeObject<MapperFields>(
                        File.ReadAllText(converterConfigFilePath), //Load config file 
                        new ConfigJsonConverter()); //Extract fields descriptions from config json

                // Format matching is case-sensitive: "xml" is rejected.
                switch (converterConfig.Format)
                {
                    case "Xml":
                        return new XmlTo1CMapper(converterConfig);
                    case "Json":
                        return new JsonTo1CMapper(converterConfig);
                    default:
                        if (string.IsNullOrEmpty(converterConfig.Format))
                            Log.Error("Unable to create mapper. Format is not specified");
                        else Log.Error("Unable to create mapper. Format is not supported " + converterConfig.Format);
                        break;
                }

                // Callers must check for null; every failure is only logged.
                return null;
            }
            catch (Exception e)
            {
                Log.Error("Unable to load config for iso to 1C mapper. {Error}", e.Message);
            }

            return null;
        }
    }
}
