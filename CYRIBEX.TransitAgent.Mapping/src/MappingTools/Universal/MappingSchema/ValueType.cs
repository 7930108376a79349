/*
 * Value kinds passed to IDocumentReader.GetValue; String is 0, the enum default.
 */
namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema;

public enum ValueType
{
	String,
	Number,
	Integer,
	Boolean,
	DateTime,
	Date,
	Time,
	Null,
}
