/*
 * Document format; Iso is the zero default.
 */
namespace CYRIBEX.TransitAgent.Common.Enums
{
    public enum FormatType
    {
        Iso,
        OneC
    }
}
