/*
 * Male is 0 and Female is 1.
 */
namespace CYRIBEX.TransitAgent.Common.Enums
{
    public enum Gender
    {
        Male,
        Female
    }
}
