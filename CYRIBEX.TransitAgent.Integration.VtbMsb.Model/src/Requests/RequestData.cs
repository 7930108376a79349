/*
 * Describes one outgoing XML request for RequestFactory: the root element name, the namespace
 * suffix, the ordered fields, and whether a SOAP envelope wraps the root.
 */
using System;
using System.Collections.Generic;

namespace CYRIBEX.TransitAgent.Integration.VtbMsb.Model.Requests
{
    public class RequestData
    {
        public string? RootName { get; init; }

        public string? Namespace { get; init; }

        public IEnumerable<RequestField> Fields { get; init; }

        public bool WrapSoapEnvelope { get; init; } = true;

        public RequestData(string? rootName, string? ns, IEnumerable<RequestField> fields)
        {
            this.RootName = rootName;
            this.Namespace = ns;
            // A null field list becomes an empty array, so the factory writes an empty root
            // element instead of failing.
            this.Fields = fields ?? Array.Empty<RequestField>();
        }
    }
}
