/*
 * Holds a built JSON document with its errors keyed by name; Errors makes a new list of the
 * message texts on each read.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal
{
    public class UniversalDocument
    {
        public JObject Document { get; set; }
        
        public Dictionary<string, ErrorInfo> ErrorInfo { get; set; }

        public IReadOnlyList<string> Errors => ErrorInfo.Select(x => x.Value.Text).ToList();
    }
}
