/*
 * Control kinds for the configuration page, which ConfigControl serializes as strings.
 */
namespace CYRIBEX.TransitAgent.Adapter.Enums
{
    public enum ConfigControlType
    {
        Group,
        Field,
        Password,
        Boolean,
        File,
        Select,
        Array
    }
}
