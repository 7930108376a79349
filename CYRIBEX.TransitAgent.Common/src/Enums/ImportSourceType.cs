/*
 * Import source; Mxt is the zero default.
 */
namespace CYRIBEX.TransitAgent.Common.Enums
{
    public enum ImportSourceType
    {
        Mxt,
        Other
    }
}
