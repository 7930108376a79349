/*
 * Message codes numbered 0 to 4 in declaration order.
 */
namespace CYRIBEX.TransitAgent.Common.Enums
{
    public enum MessageCode
    {
        A1,
        A2,
        A3,
        D1,
        R1,
    }
}
