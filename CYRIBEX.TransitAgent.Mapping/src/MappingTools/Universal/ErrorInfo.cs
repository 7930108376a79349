/*
 * Pairs an error category with its message text.
 */
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal
{
    public class ErrorInfo
    {
        public ErrorType Type { get; set; }
        public string Text { get; set; }
    }
}
