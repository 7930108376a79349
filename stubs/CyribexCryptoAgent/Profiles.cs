// Stand-in for the key profiles of the CYRIBEXCrypto agent: one PKCS#12 file (empty password) per profile,
// <data>/rsa/<profile>.p12 and <data>/gost/<profile>.p12, and the agent's own HTTPS certificate <data>/agent.pfx
// (with agent.crt, to be trusted by the client). Signing: CMS SignedData through BouncyCastle (RSA, GOST R 34.10-2012).
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.CryptoPro;
using Org.BouncyCastle.Asn1.Rosstandart;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.X509.Extension;
using BcCertificate = Org.BouncyCastle.X509.X509Certificate;

namespace CyribexCryptoAgent;

public sealed class Profiles(string dataDir)
{
    public static readonly string[] Types = { "rsa", "gost" };

    /// <summary>First start: the profile "main" of each type and the HTTPS certificate for 127.0.0.1.</summary>
    public void CreateDefault()
    {
        foreach (var type in Types)
        {
            var path = Path.Combine(dataDir, type, "main.p12");
            if (File.Exists(path)) continue;
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            Save(path, type, $"CN=Agent Test Signer {type.ToUpperInvariant()}, SN=Testov, O=CYRIBEX Test");
        }
    }

    public string[] List(string type) => Directory.Exists(Path.Combine(dataDir, type))
        ? Directory.GetFiles(Path.Combine(dataDir, type), "*.p12").Select(p => Path.GetFileNameWithoutExtension(p)).Order().ToArray()
        : Array.Empty<string>();

    public (AsymmetricKeyParameter Key, BcCertificate Certificate) Load(string type, string profile)
    {
        var store = new Pkcs12StoreBuilder().Build();
        using (var file = File.OpenRead(Path.Combine(dataDir, type, Path.GetFileName(profile) + ".p12")))
            store.Load(file, Array.Empty<char>());
        var alias = store.Aliases.First(store.IsKeyEntry);
        return (store.GetKey(alias).Key, store.GetCertificate(alias).Certificate);
    }

    /// <summary>CMS SignedData over the data; with an earlier signature, its signers and certificates are kept (co-signing).</summary>
    public static byte[] Sign(byte[] data, byte[]? earlier, AsymmetricKeyParameter key, BcCertificate cert,
        bool detached, bool sendCertificate)
    {
        var generator = new CmsSignedDataGenerator();
        generator.AddSignerInfoGenerator(new SignerInfoGeneratorBuilder().Build(new Asn1SignatureFactory(
            key is RsaKeyParameters ? "SHA256WITHRSA" : "GOST3411-2012-256WITHECGOST3410-2012-256", key), cert));
        if (earlier != null)
        {
            var signed = new CmsSignedData(new CmsProcessableByteArray(data), earlier);
            generator.AddSigners(signed.GetSignerInfos());
            generator.AddCertificates(signed.GetCertificates());
        }
        if (sendCertificate) generator.AddCertificate(cert);
        return generator.Generate(new CmsProcessableByteArray(data), !detached).GetEncoded("DER");
    }

    /// <summary>The agent's HTTPS certificate (self-signed, for 127.0.0.1 and localhost), made at first start.</summary>
    public X509Certificate2 HttpsCertificate()
    {
        var pfx = Path.Combine(dataDir, "agent.pfx");
        if (!File.Exists(pfx))
        {
            using var rsa = RSA.Create(2048);
            var request = new CertificateRequest("CN=127.0.0.1", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            names.AddIpAddress(IPAddress.Loopback);
            names.AddDnsName("localhost");
            request.CertificateExtensions.Add(names.Build());
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new("1.3.6.1.5.5.7.3.1") }, false));
            using var cert = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(2));
            Directory.CreateDirectory(dataDir);
            File.WriteAllBytes(pfx, cert.Export(X509ContentType.Pfx));
            File.WriteAllText(Path.Combine(dataDir, "agent.crt"), cert.ExportCertificatePem());
        }
        return X509CertificateLoader.LoadPkcs12FromFile(pfx, null);
    }

    private static void Save(string path, string type, string subject)
    {
        var random = new SecureRandom();
        AsymmetricCipherKeyPair pair;
        if (type == "rsa")
        {
            var rsa = new RsaKeyPairGenerator();
            rsa.Init(new KeyGenerationParameters(random, 2048));
            pair = rsa.GenerateKeyPair();
        }
        else
        {
            var oid = RosstandartObjectIdentifiers.id_tc26_gost_3410_12_256_paramSetA;
            var gost = new ECKeyPairGenerator("ECGOST3410");
            gost.Init(new ECKeyGenerationParameters(new ECGost3410Parameters(
                new ECNamedDomainParameters(oid, ECGost3410NamedCurves.GetByOid(oid)), oid,
                RosstandartObjectIdentifiers.id_tc26_gost_3411_12_256, null), random));
            pair = gost.GenerateKeyPair();
        }
        var generator = new Org.BouncyCastle.X509.X509V3CertificateGenerator();
        generator.SetSerialNumber(BigIntegers.CreateRandomInRange(BigInteger.One, BigInteger.One.ShiftLeft(64), random));
        generator.SetIssuerDN(new X509Name(subject));
        generator.SetSubjectDN(new X509Name(subject));
        generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
        generator.SetNotAfter(DateTime.UtcNow.AddYears(2));
        generator.SetPublicKey(pair.Public);
        generator.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsage.DigitalSignature | KeyUsage.NonRepudiation));
        generator.AddExtension(X509Extensions.ExtendedKeyUsage, false,
            new ExtendedKeyUsage(KeyPurposeID.id_kp_clientAuth, KeyPurposeID.id_kp_emailProtection));
        generator.AddExtension(X509Extensions.SubjectKeyIdentifier, false,
            X509ExtensionUtilities.CreateSubjectKeyIdentifier(pair.Public));
        var cert = generator.Generate(new Asn1SignatureFactory(
            type == "rsa" ? "SHA256WITHRSA" : "GOST3411-2012-256WITHECGOST3410-2012-256", pair.Private, random));
        var store = new Pkcs12StoreBuilder().Build();
        store.SetKeyEntry("key", new AsymmetricKeyEntry(pair.Private), new[] { new X509CertificateEntry(cert) });
        using var file = File.Create(path);
        store.Save(file, Array.Empty<char>(), random);
    }
}
