/*
 * Permission actions: Allow is 1 and Revoke is 2.
 */
namespace CYRIBEX.TransitAgent.Common.Enums
{
    public enum SpfsExchangePermissionActionType
    {
        Allow = 1,
        Revoke = 2,
    }
}
