using Newtonsoft.Json;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Mapper;
using Serilog;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal;

/// <summary>
/// Builds mappers from schema text in JSON form.
/// </summary>
public static class UniversalMapperFactory
{
    /// <summary>
    /// Создаёт маппер на основе схемы, записанной в виде в строки
    /// </summary>
    /// <param name="schemaStr">Схема в виде строки</param>
    /// <returns>Маппер</returns>
    public static UniversalMapper CreateMapper(string schemaStr)
    {
        // The converter picks concrete schema types; if the root is not a RootMappingSchema the
        // mapper gets null and fails on first use.
        return new(JsonConvert.DeserializeObject<MappingSchema.MappingSchema>(schemaStr!,
            new MappingSchemaConverter()) as RootMappingSchema);
    }
}
