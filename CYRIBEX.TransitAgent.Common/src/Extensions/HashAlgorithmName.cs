/*
 * Distinct from the framework's HashAlgorithmName struct; qualify the name when both namespaces
 * are imported.
 */
namespace CYRIBEX.TransitAgent.Common.Extensions
{
    public enum HashAlgorithmName
    {
        MD5,
        SHA1,
        SHA256,
        SHA384,
        SHA512,
    }
}
