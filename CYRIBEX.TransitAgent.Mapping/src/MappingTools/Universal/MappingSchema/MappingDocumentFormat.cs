/*
 * Document formats a mapping schema can name; Xml is 0, Xlsx is 5.
 */
namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema;

public enum MappingDocumentFormat
{
	Xml,
	Json,
    OneC,
	Swift,
	Xls,
	Xlsx
}
