/*
 * Exercises CYRIBEXCryptoService against a local HTTPS agent process whose certificate becomes
 * trusted for the current user. A class fixture starts that agent once and waits until chain
 * building accepts its certificate. When the class is done, the fixture removes the certificate
 * from the user's root store and stops the agent. Each test sets the port variable and builds a
 * fresh service. The tests check profile listing, a profile's head certificate, names taken from
 * organization fields, and an RSA signature co-signed with GOST. The expected certificates are
 * read from the agent's PKCS#12 files.
 */
using System.Security.Cryptography.X509Certificates;
using CYRIBEX.TransitAgent.Security;
using CYRIBEX.TransitAgent.Security.CYRIBEXCrypto;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace CYRIBEX.TransitAgent.Tests.SecurityStandIns;

/// <summary>The CYRIBEXCrypto provider against stubs/CyribexCryptoAgent over HTTPS (profiles "main" of RSA and GOST), its certificate trusted for the test's user.</summary>
public sealed class CyribexCryptoTests : IClassFixture<CyribexCryptoTests.TrustedAgent>
{
    /// <summary>One agent for the class: its certificate is trusted once, and the tests wait until this process sees it.</summary>
    public sealed class TrustedAgent : IDisposable
    {
        public StandIn Agent { get; } = new("CyribexCryptoAgent", "https", "--Trust", "true");

        public TrustedAgent()
        {
            // Revocation checking is off, so only trust decides whether the chain builds. The loop
            // retries every 250 ms for up to 30 seconds and then goes on silently even if trust
            // never appears.
            using var chain = new X509Chain { ChainPolicy = { RevocationMode = X509RevocationMode.NoCheck } };
            var until = DateTime.UtcNow.AddSeconds(30);
            while (!chain.Build(AgentCertificate()) && DateTime.UtcNow < until) Thread.Sleep(250);
        }

        /// <summary>
        /// Reads the agent's certificate from the PEM file in its data folder, creating a new
        /// instance on each call.
        /// </summary>
        public X509Certificate2 AgentCertificate() =>
            X509Certificate2.CreateFromPem(File.ReadAllText(Path.Combine(Agent.DataDir, "agent.crt")));

        public void Dispose()
        {
            using (var root = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
            {
                root.Open(OpenFlags.ReadWrite);
                // The trust entry is removed before the agent stops, so no root stays behind in
                // the user's store.
                root.Remove(AgentCertificate());
            }
            Agent.Dispose();
        }
    }

    private readonly StandIn _agent;
    private readonly CYRIBEXCryptoService _service;

    public CyribexCryptoTests(TrustedAgent fixture)
    {
        _agent = fixture.Agent;
        // Every test instance points its own service at the shared agent's port.
        Environment.SetEnvironmentVariable(CYRIBEXCryptoService.GatePortVariable, _agent.Port.ToString());
        _service = new CYRIBEXCryptoService();
    }

    private static ICertificateInfo Profile(CryptographyType type) => CertificateQueries.GetCyribexCryptoCertificate("main", type);

    /// <summary>
    /// Loads a profile's PKCS#12 file with an empty password and returns the certificate of its
    /// first key entry.
    /// </summary>
    private Org.BouncyCastle.X509.X509Certificate Certificate(string type)
    {
        var store = new Pkcs12StoreBuilder().Build();
        using (var file = File.OpenRead(Path.Combine(_agent.DataDir, type, "main.p12")))
            store.Load(file, Array.Empty<char>());
        return store.GetCertificate(store.Aliases.First(store.IsKeyEntry)).Certificate;
    }

    [Fact]
    public async Task ListsProfiles()
    {
        var profiles = await _service.GetProfiles();

        Assert.Equal(new[] { "main" }, profiles.RSA);
        Assert.Equal(new[] { "main" }, profiles.GOST);
    }

    [Fact]
    public void GivesTheHeadCertificate()
    {
        var head = _service.FindCertificate(Profile(CryptographyType.GOST));

        // The service reports serials as upper-case hex with no leading zeros, the same form as
        // BigInteger.ToString(16).
        Assert.Equal(Certificate("gost").SerialNumber.ToString(16).ToUpperInvariant(), head.SerialNumber);
        // SubjectName is compared with a single value rather than a full distinguished name.
        Assert.Equal("Testov", head.SubjectName);
    }

    [Fact]
    public void GivesTheOrganizationsOfACertificateWithoutSurnames()
    {
        // Builds an RSA certificate, valid from a day before now to a day after, whose issuer and
        // subject carry only CN and O, so names must come from somewhere other than a surname.
        var random = new SecureRandom();
        var keys = new RsaKeyPairGenerator();
        keys.Init(new KeyGenerationParameters(random, 2048));
        var pair = keys.GenerateKeyPair();
        var generator = new X509V3CertificateGenerator();
        generator.SetSerialNumber(BigInteger.Two);
        generator.SetIssuerDN(new X509Name("CN=Test CA, O=CYRIBEX Test CA"));
        generator.SetSubjectDN(new X509Name("CN=Test Client, O=CYRIBEX Client"));
        generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
        generator.SetNotAfter(DateTime.UtcNow.AddDays(1));
        generator.SetPublicKey(pair.Public);
        var store = new Pkcs12StoreBuilder().Build();
        // The key entry holds the private key with its certificate and is saved with an empty
        // password, like the agent's own files.
        store.SetKeyEntry("key", new AsymmetricKeyEntry(pair.Private), new[]
            { new X509CertificateEntry(generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", pair.Private, random))) });
        // A second profile for this case only: ListsProfiles expects "main" alone.
        var path = Path.Combine(_agent.DataDir, "rsa", "organization.p12");
        using (var file = File.Create(path))
            store.Save(file, Array.Empty<char>(), random);
        try
        {
            // Both names report the O value, not the CN value.
            var head = _service.FindCertificate(CertificateQueries.GetCyribexCryptoCertificate("organization", CryptographyType.RSA));

            Assert.Equal("CYRIBEX Test CA", head.IssuerName);
            Assert.Equal("CYRIBEX Client", head.SubjectName);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void SignsAndCoSigns()
    {
        var data = "payment order 42"u8.ToArray();

        var sign = _service.CreateSign(Convert.ToBase64String(data), Profile(CryptographyType.RSA));
        // Passing the first signature makes the second call add a GOST signer to the same CMS
        // container, which then holds two signers.
        var coSign = _service.CreateSign(Convert.ToBase64String(data), Profile(CryptographyType.GOST), signature: sign);

        // The original bytes are supplied to CmsSignedData so each signer can be verified against
        // them.
        var signers = new CmsSignedData(new CmsProcessableByteArray(data), Convert.FromBase64String(coSign))
            .GetSignerInfos().GetSigners().ToArray();
        var certificates = new[] { Certificate("rsa"), Certificate("gost") };
        Assert.Equal(2, signers.Length);
        // Each signer is matched to its certificate by serial and must verify, and the two serials
        // must differ, one per profile.
        Assert.All(signers, signer => Assert.True(signer.Verify(
            certificates.Single(c => c.SerialNumber.Equals(signer.SignerID.SerialNumber)))));
        Assert.NotEqual(signers[0].SignerID.SerialNumber, signers[1].SignerID.SerialNumber);
    }
}
