/*
 * Holds a parsed mapping config: identifying strings, the Format that picks the source mapper,
 * three field sections, the path selecting payment elements and the trailing-newline flag.
 */
namespace CYRIBEX.TransitAgent.Mapping.MappingTools
{
    public class MapperFields
    {
        public string Version { get; set; }
        public string Code { get; set; }
        public string Format { get; set; }
        public FieldsSection GroupHeader { get; set; }
        public FieldsSection CheckingAccountGroup { get; set; }
        public string PaymentInfoRoot { get; set; }
        public FieldsSection PaymentInfo { get; set; }
        public bool AppendNewLine { get; set; }
    }
}
