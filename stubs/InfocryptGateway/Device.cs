// Stand-in for the key storage of the Infocrypt device: user slots 1..5, each a folder "user<N>" under the data
// folder with its PIN in the file "pin" and its certificate objects as PKCS#12 files "<object id>.p12" (password:
// the PIN). Signatures are detached CMS (GOST R 34.10-2012 through BouncyCastle, or RSA).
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
using Org.BouncyCastle.X509;

namespace InfocryptGateway;

public sealed class Device(string dataDir)
{
    /// <summary>First start: user 1 with PIN 12345678 and two certificate objects, "1" and "2".</summary>
    public void CreateDefault()
    {
        var dir = Path.Combine(dataDir, "user1");
        if (Directory.Exists(dir)) return;
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "pin"), "12345678");
        foreach (var id in new[] { "1", "2" })
            Save(Path.Combine(dir, id + ".p12"), "12345678", $"CN=Infocrypt Test Signer {id}, O=CYRIBEX Test");
    }

    public bool Login(int user, string pin)
    {
        var pinFile = Path.Combine(dataDir, $"user{user}", "pin");
        return File.Exists(pinFile) && File.ReadAllText(pinFile).Trim() == pin;
    }

    public string[] Objects(int user) => Directory.GetFiles(Path.Combine(dataDir, $"user{user}"), "*.p12")
        .Select(p => Path.GetFileNameWithoutExtension(p)).Order().ToArray();

    public (AsymmetricKeyParameter Key, X509Certificate Certificate) Load(int user, string objectId, string pin)
    {
        var store = new Pkcs12StoreBuilder().Build();
        using (var file = File.OpenRead(Path.Combine(dataDir, $"user{user}", Path.GetFileName(objectId) + ".p12")))
            store.Load(file, pin.ToCharArray());
        var alias = store.Aliases.First(store.IsKeyEntry);
        return (store.GetKey(alias).Key, store.GetCertificate(alias).Certificate);
    }

    /// <summary>Detached CMS SignedData over the data, with the signer's certificate.</summary>
    public static byte[] Sign(byte[] data, AsymmetricKeyParameter key, X509Certificate cert)
    {
        var generator = new CmsSignedDataGenerator();
        generator.AddSignerInfoGenerator(new SignerInfoGeneratorBuilder().Build(new Asn1SignatureFactory(
            key is RsaKeyParameters ? "SHA256WITHRSA" : "GOST3411-2012-256WITHECGOST3410-2012-256", key), cert));
        generator.AddCertificate(cert);
        return generator.Generate(new CmsProcessableByteArray(data), false).GetEncoded("DER");
    }

    private static void Save(string path, string password, string subject)
    {
        var random = new SecureRandom();
        var oid = RosstandartObjectIdentifiers.id_tc26_gost_3410_12_256_paramSetA;
        var generator = new ECKeyPairGenerator("ECGOST3410");
        generator.Init(new ECKeyGenerationParameters(new ECGost3410Parameters(
            new ECNamedDomainParameters(oid, ECGost3410NamedCurves.GetByOid(oid)), oid,
            RosstandartObjectIdentifiers.id_tc26_gost_3411_12_256, null), random));
        var pair = generator.GenerateKeyPair();
        var certGenerator = new X509V3CertificateGenerator();
        certGenerator.SetSerialNumber(BigIntegers.CreateRandomInRange(BigInteger.One, BigInteger.One.ShiftLeft(64), random));
        certGenerator.SetIssuerDN(new X509Name(subject));
        certGenerator.SetSubjectDN(new X509Name(subject));
        certGenerator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
        certGenerator.SetNotAfter(DateTime.UtcNow.AddYears(2));
        certGenerator.SetPublicKey(pair.Public);
        certGenerator.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsage.DigitalSignature | KeyUsage.NonRepudiation));
        var cert = certGenerator.Generate(new Asn1SignatureFactory("GOST3411-2012-256WITHECGOST3410-2012-256", pair.Private, random));
        var store = new Pkcs12StoreBuilder().Build();
        store.SetKeyEntry("key", new AsymmetricKeyEntry(pair.Private), new[] { new X509CertificateEntry(cert) });
        using var file = File.Create(path);
        store.Save(file, password.ToCharArray(), random);
    }
}
