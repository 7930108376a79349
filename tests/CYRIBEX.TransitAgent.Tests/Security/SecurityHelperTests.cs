/*
 * Covers three helpers: hex serial numbers turned into decimal strings, a time-limited cache of
 * thumbprints keyed by store location and serial, and the form-encoded mapping of
 * StringSerializer.
 */
using System.Globalization;
using System.Numerics;
using System.Security.Cryptography.X509Certificates;
using CYRIBEX.TransitAgent.Security;
using CYRIBEX.TransitAgent.Security.CryptoPro;
using CYRIBEX.TransitAgent.Security.Infocrypt;

namespace CYRIBEX.TransitAgent.Tests.Security;

public class SecurityHelperTests
{
    [Theory]
    [InlineData("1F")]
    [InlineData("0")]
    [InlineData("01DA7b3c5E9F00112233445566778899AABB")]
    public void HexToDecimalConvertsSerialNumbers(string hex)
    {
        // The leading zero makes BigInteger read the hex as non-negative, so "1F" gives 31. The
        // mixed-case input checks that case is ignored.
        var expected = BigInteger.Parse("0" + hex, NumberStyles.HexNumber).ToString();

        Assert.Equal(expected, SecurityHelper.HexToDecimal(hex));
    }

    [Fact]
    public void ThumbprintCacheKeepsEntriesForTheirLifetime()
    {
        var now = new DateTime(2024, 1, 1, 12, 0, 0, DateTimeKind.Utc);
        // The clock is a lambda over the local now, so moving now ages entries without waiting.
        var cache = new CertificateThumbprintCache(TimeSpan.FromMinutes(10), () => now);
        var my = new CertificateLocation { Location = StoreLocation.CurrentUser, Store = StoreName.My };
        var root = new CertificateLocation { Location = StoreLocation.CurrentUser, Store = StoreName.Root };

        // A padded lower-case serial is found by a trimmed upper-case one, so keys are normalized;
        // the same serial under another store misses.
        cache.Set(my, " 0a1b ", "THUMB");

        Assert.True(cache.TryGet(my, "0A1B", out var thumbprint));
        Assert.Equal("THUMB", thumbprint);
        Assert.False(cache.TryGet(root, "0A1B", out _));

        // Exactly ten minutes later the ten-minute entry is already expired.
        now = now.AddMinutes(10);
        Assert.False(cache.TryGet(my, "0A1B", out _));

        cache.Set(my, "0A1B", "THUMB");
        // Invalidate normalizes the serial the same way and leaves the cache empty.
        cache.Invalidate(my, "0a1b");
        Assert.Equal(0, cache.Count);
    }

    [Fact]
    public void InfocryptSerializerWritesAndReadsFields()
    {
        var serializer = new StringSerializer();

        var request = serializer.Serialize(new LoginRequest { UserId = "1", Pin = "1234" });
        var response = serializer.Deserialize<LoginResponse>(new StringContent("retcode=1&sid2=S2"));

        // The request puts id=LOGIN before the fields; the response maps retcode 1 to OK and sid2
        // to Sid.
        Assert.Equal("id=LOGIN&user=1&pin=1234", request.ReadAsStringAsync().Result);
        Assert.Equal(InfocryptResponseCode.OK, response.ResponseCode);
        Assert.Equal("S2", response.Sid);
    }
}
