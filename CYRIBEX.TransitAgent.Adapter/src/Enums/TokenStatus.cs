/*
 * Three token states, Actual, Expires and Expired; Actual is zero and so the default.
 */
namespace CYRIBEX.TransitAgent.Adapter.Enums
{
    public enum TokenStatus
    {
        Actual,
        Expires,
        Expired
    }
}
