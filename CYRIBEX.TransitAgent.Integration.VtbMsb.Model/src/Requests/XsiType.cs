/*
 * Field value types that RequestFactory maps to xsd string, int and date.
 */
namespace CYRIBEX.TransitAgent.Integration.VtbMsb.Model.Requests
{
    public enum XsiType
    {
        String,
        Integer,
        Date
    }
}
