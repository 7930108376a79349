/*
 * Windows implementation of IProtectedData that passes data, entropy and scope unchanged to the
 * DPAPI ProtectedData class for both protecting and unprotecting.
 */
using System.Security.Cryptography;

namespace CYRIBEX.TransitAgent.Security.DataProtection
{
    internal class ProtectedDataWindows : IProtectedData
    {
        public byte[] Protect(byte[] userData, byte[] optionalEntropy, DataProtectionScope scope)
            => ProtectedData.Protect(userData, optionalEntropy, scope);

        public byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy, DataProtectionScope scope)
            => ProtectedData.Unprotect(encryptedData, optionalEntropy, scope);
    }
}
