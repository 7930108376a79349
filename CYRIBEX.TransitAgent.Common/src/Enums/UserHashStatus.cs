/*
 * User hash state: Default is 0 and Deleted is 1.
 */
namespace CYRIBEX.TransitAgent.Common.Enums
{
    public enum UserHashStatus
    {
        Default,
        Deleted
    }
}
