/*
 * Statement reference kind; Unknown is explicitly zero.
 */
namespace CYRIBEX.TransitAgent.Common.Enums
{
    public enum StatementRefType
    {
        Unknown = 0,
        DocumentNumber = 1
    }
}
