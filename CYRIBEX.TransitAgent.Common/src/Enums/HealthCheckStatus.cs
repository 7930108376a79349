/*
 * Health check outcome; OK is zero, so an unset status reads as OK.
 */
namespace CYRIBEX.TransitAgent.Common.Enums
{
    public enum HealthCheckStatus
    {
        OK,
        Error
    }
}
