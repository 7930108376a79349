/*
 * Round-trips a secret through CYRIBEXProtectedData for both protection scopes, checking that the
 * protected bytes differ from the input and that the same entropy recovers them.
 */
using System.Security.Cryptography;
using CYRIBEX.TransitAgent.Security.DataProtection;

namespace CYRIBEX.TransitAgent.Tests.Security;

public class DataProtectionTests
{
    private static readonly byte[] Entropy = "entropy"u8.ToArray();

    [Theory]
    [InlineData(DataProtectionScope.CurrentUser)]
    [InlineData(DataProtectionScope.LocalMachine)]
    public void ProtectsAndUnprotects(DataProtectionScope scope)
    {
        var secret = "Password=transit"u8.ToArray();

        var protectedData = CYRIBEXProtectedData.Protect(secret, Entropy, scope);

        Assert.NotEqual(secret, protectedData);
        Assert.Equal(secret, CYRIBEXProtectedData.Unprotect(protectedData, Entropy, scope));
        // Unprotecting with different entropy must fail with some CryptographicException subtype,
        // which shows the entropy is bound into the protected bytes.
        Assert.ThrowsAny<CryptographicException>(() => CYRIBEXProtectedData.Unprotect(protectedData, "other"u8.ToArray(), scope));
    }
}
