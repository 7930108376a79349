/*
 * One request element: its name, its xsi type, a value written through ToString, and whether it
 * goes out as CDATA.
 */
namespace CYRIBEX.TransitAgent.Integration.VtbMsb.Model.Requests
{
    public class RequestField
    {
        public string? Name { get; set; }

        public XsiType Type { get; set; }

        public object? Value { get; set; }

        public bool IsCData { get; set; }
    }
}
