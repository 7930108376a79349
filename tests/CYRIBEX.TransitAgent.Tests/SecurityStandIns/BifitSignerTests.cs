/*
 * Runs BifitSignerService as AddBifitSigner registers it, against a signer process started by
 * StandIn. Before the container is built, an environment variable points the REST client at that
 * process. Tests list the keys, sign and verify hex data, and expect BifitSignerException for a
 * wrong keystore PIN or key password. Each test instance gets its own process, which is stopped on
 * Dispose.
 */
using CYRIBEX.TransitAgent.Security;
using CYRIBEX.TransitAgent.Security.BifitSigner;
using CYRIBEX.TransitAgent.Security.BifitSigner.Rest;
using Microsoft.Extensions.DependencyInjection;
using Org.BouncyCastle.X509;

namespace CYRIBEX.TransitAgent.Tests.SecurityStandIns;

/// <summary>The Bifit provider as AddBifitSigner registers it, against stubs/BifitSigner (keystore "default", PIN 1234, key "signer", password 12345678).</summary>
public sealed class BifitSignerTests : IDisposable
{
    private readonly StandIn _signer = new("BifitSigner");
    private readonly BifitSignerService _service;

    public BifitSignerTests()
    {
        // The URL uses loopback with the process's free port and the /v1 path prefix.
        Environment.SetEnvironmentVariable(BifitRestClient.BaseUrlVariable, $"http://127.0.0.1:{_signer.Port}/v1");
        _service = new ServiceCollection().AddBifitSigner().BuildServiceProvider().GetRequiredService<BifitSignerService>();
    }

    private static ICertificateInfo Key(string keystorePin) =>
        CertificateQueries.GetBifitCertificate(1, "default", keystorePin, null, "signer");

    [Fact]
    public void ListsTheKeysOfEachKeystore()
    {
        var key = Assert.Single(_service.ListAvailableCertificates(CertificateQueries.ListBifitCertificates(1, "", "")));

        Assert.Equal("signer", key.KeyAlias);
        Assert.Equal("default", key.KeystoreId);
    }

    [Fact]
    public void SignsAfterKeystoreAndKeyLoginAndVerifies()
    {
        var data = Convert.ToHexString("payment order 42"u8);
        // The expected signer is the serial of the key's certificate file, as upper-case hex with
        // no leading zeros.
        var serial = new X509CertificateParser()
            .ReadCertificate(File.ReadAllBytes(Path.Combine(_signer.DataDir, "api", "1", "default", "signer.cer")))
            .SerialNumber.ToString(16).ToUpperInvariant();

        var sign = _service.CreateSign(data, Key("1234"), pin: "12345678");
        var (valid, signers) = _service.VerifySign(sign, data);
        // Verifying the same signature against different data must report invalid, so the
        // signature covers the data itself.
        var (otherValid, _) = _service.VerifySign(sign, Convert.ToHexString("payment order 43"u8));

        Assert.True(valid);
        Assert.Equal(serial, Assert.Single(signers));
        Assert.False(otherValid);
    }

    [Theory]
    [InlineData("0000", "12345678")]
    [InlineData("1234", "wrong")]
    public void RefusesAWrongPinOrPassword(string keystorePin, string keyPassword)
    {
        // A wrong keystore PIN with the right password and the right PIN with a wrong password are
        // each refused.
        Assert.Throws<BifitSignerException>(() => _service.CreateSign("00", Key(keystorePin), pin: keyPassword));
    }

    public void Dispose() => _signer.Dispose();
}
