/*
 * Names the configuration keys for the client PFX certificate file and its password and for the
 * two secured service URLs. Each constant's value is the same as its name.
 */
namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Configuration
{
    public static class ConfigKeys
    {
        public const string CLIENT_PFX_CERTIFICATE_FILE = "CLIENT_PFX_CERTIFICATE_FILE";
        public const string CLIENT_PFX_CERTIFICATE_PASSWORD = "CLIENT_PFX_CERTIFICATE_PASSWORD";
        public const string SECURED_CLIENT_SERVICE_URL = "SECURED_CLIENT_SERVICE_URL";
        public const string SECURED_CLIENT_SERVICE_URL_GOST = "SECURED_CLIENT_SERVICE_URL_GOST";
    }
}
