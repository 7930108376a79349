/*
 * Builds output through Begin/End calls for objects, arrays and values, each with its schema, plus
 * WriteValue and WriteAttribute in between; SaveToByteArray returns the result as bytes in the
 * chosen encoding.
 */
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema;
using System.Text;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Writers;

public interface IDocumentWriter
{
	byte[] SaveToByteArray(Encoding encoding);
	void BeginObject(string name, ObjectMappingSchema schema);
	void EndObject(string name, ObjectMappingSchema schema);
	void BeginArray(string name, ArrayMappingSchema schema);
	void EndArray(string name, ArrayMappingSchema schema);
	void BeginValue(string name, ValueMappingSchema schema);
	void WriteValue(string name, object value, ValueMappingSchema schema);
	void EndValue(string name, ValueMappingSchema schema);
	void WriteAttribute(string name, object value, ValueMappingSchema valueSchema);
}
