/*
 * Drives InfocryptService against a local gateway process, reached through a folder variable that
 * holds the gateway's data directory. Tests list the certificates, find one by serial, and sign
 * Base64 data, then verify the CMS result with BouncyCastle. They also check the errors for a
 * wrong PIN and for a service built without the variable. After each test the service is disposed
 * first, then the gateway.
 */
using CYRIBEX.TransitAgent.Security;
using CYRIBEX.TransitAgent.Security.Infocrypt;
using Org.BouncyCastle.Cms;

namespace CYRIBEX.TransitAgent.Tests.SecurityStandIns;

/// <summary>The Infocrypt provider against stubs/InfocryptGateway (user 1, PIN 12345678, certificate objects 1 and 2).</summary>
public sealed class InfocryptTests : IDisposable
{
    private readonly StandIn _gateway = new("InfocryptGateway");
    private readonly InfocryptService _service;

    public InfocryptTests()
    {
        var urlFile = Path.Combine(_gateway.DataDir, "sslgate.url");
        // The gateway writes sslgate.url into its data folder when ready. The loop waits up to
        // about ten seconds, 100 tries of 100 ms, and goes on even if the file never appears.
        for (var i = 0; i < 100 && !File.Exists(urlFile); i++) Thread.Sleep(100);
        Environment.SetEnvironmentVariable(InfocryptService.SslGateFolderVariable, _gateway.DataDir);
        _service = new InfocryptService();
    }

    [Fact]
    public void ListsFindsAndSigns()
    {
        var data = "payment order 42"u8.ToArray();
        var serials = _service.ListAvailableCertificates(CertificateQueries.ListInfocryptCertificates(1, "12345678"))
            .Select(c => c.SerialNumber).ToArray();
        // The second listed certificate is used, so the lookup must select by serial rather than
        // return the first object.
        var found = _service.FindCertificate(CertificateQueries.GetInfocryptCertificate(1, "12345678", serials[1]));

        var sign = _service.CreateSign(Convert.ToBase64String(data), CertificateQueries.GetInfocryptCertificate(1, "12345678", serials[1]));

        Assert.Equal(2, serials.Distinct().Count());
        Assert.Equal(serials[1], found.SerialNumber);
        var cms = new CmsSignedData(new CmsProcessableByteArray(data), Convert.FromBase64String(sign));
        var signer = Assert.Single(cms.GetSignerInfos().GetSigners());
        // The signing certificate is embedded in the CMS and found by the signer's id. Its serial
        // in upper-case hex must be the one requested.
        var certificate = cms.GetCertificates().EnumerateMatches(signer.SignerID).Single();
        Assert.Equal(serials[1], certificate.SerialNumber.ToString(16).ToUpperInvariant());
        Assert.True(signer.Verify(certificate));
    }

    [Fact]
    public void RefusesAWrongPin()
    {
        // A wrong PIN surfaces as a plain Exception carrying the gateway's error name, not as a
        // derived exception type.
        var error = Assert.Throws<Exception>(() => _service.ListAvailableCertificates(CertificateQueries.ListInfocryptCertificates(1, "0000")));

        Assert.Equal("FUNCTION_FAILED", error.Message);
    }

    [Fact]
    public void DisposesWithoutADevice()
    {
        // With the folder variable cleared the service starts disabled. Dispose still succeeds,
        // and calls afterwards throw a fixed message.
        Environment.SetEnvironmentVariable(InfocryptService.SslGateFolderVariable, null);
        var service = new InfocryptService();

        service.Dispose();

        Assert.Equal("Infocrypt client is disabled",
            Assert.Throws<Exception>(() => service.ListAvailableCertificates(CertificateQueries.ListInfocryptCertificates(1, "12345678"))).Message);
    }

    public void Dispose()
    {
        _service.Dispose();
        _gateway.Dispose();
    }
}
