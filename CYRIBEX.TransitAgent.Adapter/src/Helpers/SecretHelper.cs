/*
 * Treats a value as changed when it is non-empty and is not the ConfigBase.ENCRYPTED marker.
 */
using CYRIBEX.TransitAgent.Adapter.Configuration;

namespace CYRIBEX.TransitAgent.Adapter.Helpers
{
    public static class SecretHelper
    {
        public static bool IsChanged(string value)
        {
            return !String.IsNullOrEmpty(value) && value != ConfigBase.ENCRYPTED;
        }
    }
}
