/*
 * Fixed gateway identifier and certificate serial number as compile-time constants.
 */
namespace CYRIBEX.TransitAgent.Common.Gateway
{
    public static class Consts
    {
        public const int GATEWAY_ID = 1001;

        public const string GATEWAY_CERTIFICATE_SERIAL_NUMBER = "43FFD67733081144AD48D3FB2A7539F28BC88244";
    }
}
