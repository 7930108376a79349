// Stand-in for the Bifit Signer key storage: keystores are folders, certificates are .cer files (DER),
// keys are PKCS#12 files (.pfx) next to them; a keystore PIN, when set, is kept in the file "pin".
// Layout: <data>/<root>/<keystore type>/<keystore id>/{pin, <alias>.pfx, <alias>.cer}.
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

namespace BifitSigner;

public static class Keystores
{
    /// <summary>Makes the keystore of the first start: type 1, id "default", PIN 1234, key "signer" with password 12345678 (GOST R 34.10-2012).</summary>
    public static void CreateDefault(string dataDir)
    {
        var dir = Path.Combine(dataDir, "api", "1", "default");
        if (Directory.Exists(dir)) return;
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "pin"), "1234");
        var random = new SecureRandom();
        var oid = RosstandartObjectIdentifiers.id_tc26_gost_3410_12_256_paramSetA;
        var generator = new ECKeyPairGenerator("ECGOST3410");
        generator.Init(new ECKeyGenerationParameters(new ECGost3410Parameters(
            new ECNamedDomainParameters(oid, ECGost3410NamedCurves.GetByOid(oid)), oid,
            RosstandartObjectIdentifiers.id_tc26_gost_3411_12_256, null), random));
        var pair = generator.GenerateKeyPair();
        var name = new X509Name("CN=Bifit Test Signer, O=CYRIBEX Test");
        var certGenerator = new X509V3CertificateGenerator();
        certGenerator.SetSerialNumber(BigIntegers.CreateRandomInRange(BigInteger.One, BigInteger.One.ShiftLeft(64), random));
        certGenerator.SetIssuerDN(name);
        certGenerator.SetSubjectDN(name);
        certGenerator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
        certGenerator.SetNotAfter(DateTime.UtcNow.AddYears(2));
        certGenerator.SetPublicKey(pair.Public);
        certGenerator.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsage.DigitalSignature | KeyUsage.NonRepudiation));
        var cert = certGenerator.Generate(new Asn1SignatureFactory(SignatureAlgorithm(pair.Private), pair.Private, random));
        File.WriteAllBytes(Path.Combine(dir, "signer.cer"), cert.GetEncoded());
        var store = new Pkcs12StoreBuilder().Build();
        store.SetKeyEntry("signer", new AsymmetricKeyEntry(pair.Private), new[] { new X509CertificateEntry(cert) });
        using var file = File.Create(Path.Combine(dir, "signer.pfx"));
        store.Save(file, "12345678".ToCharArray(), random);
    }

    /// <summary>Opens a key file; throws IOException when the password is wrong.</summary>
    public static (AsymmetricKeyParameter Key, X509Certificate Certificate) LoadKey(string path, string password)
    {
        var store = new Pkcs12StoreBuilder().Build();
        using (var file = File.OpenRead(path))
            store.Load(file, password.ToCharArray());
        var alias = store.Aliases.First(store.IsKeyEntry);
        return (store.GetKey(alias).Key, store.GetCertificate(alias).Certificate);
    }

    public static string SignatureAlgorithm(AsymmetricKeyParameter key) => key switch
    {
        RsaKeyParameters => "SHA256WITHRSA",
        ECPrivateKeyParameters { Parameters: ECGost3410Parameters p }
            when p.DigestParamSet.Equals(RosstandartObjectIdentifiers.id_tc26_gost_3411_12_512) => "GOST3411-2012-512WITHECGOST3410-2012-512",
        ECPrivateKeyParameters { Parameters: ECGost3410Parameters } => "GOST3411-2012-256WITHECGOST3410-2012-256",
        _ => "SHA256WITHECDSA"
    };

    /// <summary>CMS SignedData with the data inside (attached) and the signer's certificate.</summary>
    public static byte[] Sign(byte[] data, AsymmetricKeyParameter key, X509Certificate cert)
    {
        var generator = new CmsSignedDataGenerator();
        generator.AddSignerInfoGenerator(new SignerInfoGeneratorBuilder()
            .Build(new Asn1SignatureFactory(SignatureAlgorithm(key), key), cert));
        generator.AddCertificate(cert);
        return generator.Generate(new CmsProcessableByteArray(data), true).GetEncoded("DER");
    }

    /// <summary>Checks every signer of a CMS against its certificate in the message; returns the content and those certificates.</summary>
    public static (byte[]? Content, List<X509Certificate> Signers) Verify(byte[] cms)
    {
        var signed = new CmsSignedData(cms);
        var certificates = signed.GetCertificates();
        var signers = new List<X509Certificate>();
        foreach (var signer in signed.GetSignerInfos().GetSigners())
        {
            var cert = certificates.EnumerateMatches(signer.SignerID).FirstOrDefault()
                ?? throw new CmsException("the signer's certificate is not in the message");
            if (!signer.Verify(cert)) throw new CmsException("the signature does not match the data");
            signers.Add(cert);
        }
        if (signed.SignedContent == null) return (null, signers);
        using var content = new MemoryStream();
        signed.SignedContent.Write(content);
        return (content.ToArray(), signers);
    }

    /// <summary>The certificate attributes as the service reports them (dates as UTCTime text).</summary>
    public static object Properties(X509Certificate cert) => new
    {
        algOid = cert.SubjectPublicKeyInfo.Algorithm.Algorithm.Id,
        issuer = cert.IssuerDN.ToString(),
        serialNumber = cert.SerialNumber.ToString(16).ToUpperInvariant(),
        subject = cert.SubjectDN.ToString(),
        thumbprint = Convert.ToHexString(DigestUtilities.CalculateDigest("SHA1", cert.GetEncoded())),
        notBefore = cert.NotBefore.ToUniversalTime().ToString("yyMMddHHmmss'Z'"),
        notAfter = cert.NotAfter.ToUniversalTime().ToString("yyMMddHHmmss'Z'")
    };
}
