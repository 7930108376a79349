/*
 * Holds one output section's field rules keyed by output name, plus a flag for an extra blank line
 * after the section; Fields starts empty so rules can be added directly.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Fields;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools
{
    public class FieldsSection
    {
        [JsonProperty("newline")]
        public bool NewLine { get; set; }

        [JsonProperty("fields")]
        public Dictionary<string, IConfigField> Fields { get; set; }

        public FieldsSection()
        {
            Fields = new Dictionary<string, IConfigField>();
        }
    }
}
