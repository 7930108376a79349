/*
 * Status reference kind: Number is 0 and Record is 1.
 */
namespace CYRIBEX.TransitAgent.Common.Enums
{
    public enum StatusRefType
    {
        Number,
        Record,
    }
}
