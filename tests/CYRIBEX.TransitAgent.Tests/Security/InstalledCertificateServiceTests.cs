/*
 * Adds a fresh self-signed RSA certificate to the current user's personal store, checks that
 * InstalledCertificateService lists it and finds it by serial number, then removes it again.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using CYRIBEX.TransitAgent.Security;

namespace CYRIBEX.TransitAgent.Tests.Security;

public class InstalledCertificateServiceTests
{
    [Fact]
    public void ListsInstalledCertificatesAndFindsOneBySerial()
    {
        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=CYRIBEX installed test", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
        using var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
        store.Open(OpenFlags.ReadWrite);
        store.Add(certificate);
        try
        {
            var service = new InstalledCertificateService();

            Assert.Contains(service.ListAvailableCertificates(), c => c.SerialNumber == certificate.SerialNumber);
            // The lookup is given the serial in lower case, so matching must ignore case.
            Assert.Equal(certificate.Thumbprint, service.GetCertificateBySerialNumber(certificate.SerialNumber.ToLowerInvariant())?.Thumbprint);
            // An unknown serial and a blank one both give null rather than throwing.
            Assert.Null(service.GetCertificateBySerialNumber("00"));
            Assert.Null(service.GetCertificateBySerialNumber(" "));
        }
        finally
        {
            // Removal sits in finally, so a failed assertion leaves no test certificate in the
            // user's store.
            store.Remove(certificate);
        }
    }
}
