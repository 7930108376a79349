/*
 * Reads a document by path plus array indexes, giving array lengths and values of a requested
 * type; the alias avoids System.ValueType.
 */
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema;
using System.Collections.Generic;

using ValueType = CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema.ValueType;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Readers;

public interface IDocumentReader
{
    int GetArrayLength(string path, IEnumerable<int> arrayIndexes);
    object GetValue(string path, IEnumerable<int> arrayIndexes, ValueType type);
}
