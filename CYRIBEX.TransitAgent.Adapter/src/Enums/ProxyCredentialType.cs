/*
 * Ways of supplying proxy credentials; DefaultCredentials is zero and so the default value.
 */
namespace CYRIBEX.TransitAgent.Adapter.Enums
{
    public enum ProxyCredentialType
    {
        DefaultCredentials,
        DefaultNetworkCredentials,
        Advanced,
        None
    }
}
