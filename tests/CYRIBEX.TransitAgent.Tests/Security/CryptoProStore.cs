/*
 * Builds a temporary certificate store folder for the tests. The constructor creates a temp
 * directory, points CRYPTOPRO_STORE_DIR at it and writes four self-signed GOST certificates into
 * its CurrentUser/My subfolder as PFX files. Each PFX holds the certificate unencrypted and the
 * private key encrypted and MAC-sealed under the PIN, or under an empty password when no PIN is
 * given. The generated certificates stay exposed so tests can derive serials and compare fields.
 * Dispose deletes the whole folder.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.CryptoPro;
using Org.BouncyCastle.Asn1.Rosstandart;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace CYRIBEX.TransitAgent.Tests.Security;

/// <summary>
/// A certificate store folder for the CryptoPro stand-in (CRYPTOPRO_STORE_DIR), filled with GOST
/// certificates made here: each a PFX with the certificate in clear and the key under its PIN.
/// </summary>
public sealed class CryptoProStore : IDisposable
{
    /// <summary>
    /// Only Signer256 is sealed with this PIN; the other certificates use an empty password.
    /// </summary>
    public const string Pin = "1234";

    public CryptoProStore()
    {
        Root = Directory.CreateTempSubdirectory("cryptopro-store-").FullName;
        // The variable is process-wide and is set before any file is written. It is never
        // restored, so every test in the process sees this folder.
        Environment.SetEnvironmentVariable("CRYPTOPRO_STORE_DIR", Root);
        var my = Directory.CreateDirectory(Path.Combine(Root, "CurrentUser", "My")).FullName;

        // Validity is relative to the current time. Three certificates run from a day ago to a
        // year ahead, and Expired ended a day ago, so it is expired whenever the tests run.
        Signer256 = Make(my, "signer256", Gost.Gost2012_256, Pin, DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddYears(1));
        Signer512 = Make(my, "signer512", Gost.Gost2012_512, null, DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddYears(1));
        Signer2001 = Make(my, "signer2001", Gost.Gost2001, null, DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddYears(1));
        Expired = Make(my, "expired", Gost.Gost2012_256, null, DateTime.UtcNow.AddYears(-2), DateTime.UtcNow.AddDays(-1));
    }

    public string Root { get; }

    /// <summary>GOST R 34.10-2012 (256) with PIN and a private key usage period.</summary>
    public X509Certificate Signer256 { get; }

    /// <summary>GOST R 34.10-2012 (512), no PIN.</summary>
    public X509Certificate Signer512 { get; }

    /// <summary>GOST R 34.10-2001, no PIN.</summary>
    public X509Certificate Signer2001 { get; }

    public X509Certificate Expired { get; }

    /// <summary>
    /// Returns upper-case hex of the unsigned serial bytes, which is the form the certificate
    /// queries and the returned signers lists are compared in.
    /// </summary>
    public static string Serial(X509Certificate certificate)
        => Convert.ToHexString(certificate.SerialNumber.ToByteArrayUnsigned());

    public enum Gost { Gost2012_256, Gost2012_512, Gost2001 }

    private static X509Certificate Make(string folder, string name, Gost gost, string? pin, DateTime from, DateTime to)
    {
        // Each GOST variant selects its curve parameter set, key algorithm name, digest OID and
        // signature algorithm name. Any value other than the two 2012 variants falls back to the
        // 2001 set.
        var (curve, keyAlgorithm, digest, signature) = gost switch
        {
            Gost.Gost2012_256 => (RosstandartObjectIdentifiers.id_tc26_gost_3410_12_256_paramSetA, "ECGOST3410",
                RosstandartObjectIdentifiers.id_tc26_gost_3411_12_256, "GOST3411-2012-256WITHECGOST3410-2012-256"),
            Gost.Gost2012_512 => (RosstandartObjectIdentifiers.id_tc26_gost_3410_12_512_paramSetA, "ECGOST3410",
                RosstandartObjectIdentifiers.id_tc26_gost_3411_12_512, "GOST3411-2012-512WITHECGOST3410-2012-512"),
            _ => (CryptoProObjectIdentifiers.GostR3410x2001CryptoProA, "ECGOST3410",
                CryptoProObjectIdentifiers.GostR3411x94CryptoProParamSet, "GOST3411WITHECGOST3410")
        };
        var random = new SecureRandom();
        var parameters = new ECGost3410Parameters(
            new ECNamedDomainParameters(curve, ECGost3410NamedCurves.GetByOid(curve)), curve, digest, null);
        var generator = new ECKeyPairGenerator(keyAlgorithm);
        generator.Init(new ECKeyGenerationParameters(parameters, random));
        var keys = generator.GenerateKeyPair();

        var subject = new X509Name($"CN=Test {name},O=CYRIBEX test");
        var builder = new X509V3CertificateGenerator();
        // The serial is a random 63-bit value with bit 62 forced on, so it lies in [2^62, 2^63).
        // It is therefore always positive and always 8 bytes, which gives 16 hex characters from
        // Serial.
        builder.SetSerialNumber(new BigInteger(63, random).SetBit(62));
        // Issuer equals subject and the generated key signs its own certificate, so every
        // certificate is self-signed.
        builder.SetIssuerDN(subject);
        builder.SetSubjectDN(subject);
        builder.SetNotBefore(from);
        builder.SetNotAfter(to);
        builder.SetPublicKey(keys.Public);
        builder.AddExtension(X509Extensions.KeyUsage, true,
            new KeyUsage(KeyUsage.DigitalSignature | KeyUsage.NonRepudiation | KeyUsage.KeyAgreement));
        // The private key usage period uses fixed absolute bounds, not bounds relative to now.
        // Every certificate gets the same period, and the tests read it back from Signer256.
        builder.AddExtension(X509Extensions.PrivateKeyUsagePeriod, false, new DerSequence(
            new DerTaggedObject(false, 0, new DerGeneralizedTime(new DateTime(2024, 1, 31, 0, 0, 0, DateTimeKind.Utc))),
            new DerTaggedObject(false, 1, new DerGeneralizedTime(new DateTime(2026, 2, 28, 0, 0, 0, DateTimeKind.Utc)))));
        var certificate = builder.Generate(new Asn1SignatureFactory(signature, keys.Private, random));

        // The BouncyCastle key is re-encoded as PKCS#8 and decoded into the .NET
        // Pkcs8PrivateKeyInfo so the .NET PKCS#12 builder can encrypt it.
        var pkcs8 = Pkcs8PrivateKeyInfo.Decode(PrivateKeyInfoFactory.CreatePrivateKeyInfo(keys.Private).GetEncoded(), out _);
        var certificates = new Pkcs12SafeContents();
        certificates.AddCertificate(System.Security.Cryptography.X509Certificates.X509CertificateLoader.LoadCertificate(certificate.GetEncoded()));
        var key = new Pkcs12SafeContents();
        // A null PIN becomes an empty password, both here and for the MAC below, so certificates
        // without a PIN still open with an empty password.
        key.AddSafeBag(new Pkcs12ShroudedKeyBag(pkcs8.Encrypt((pin ?? string.Empty).AsSpan(),
            new PbeParameters(PbeEncryptionAlgorithm.Aes256Cbc, HashAlgorithmName.SHA256, 1000))));
        var pfx = new Pkcs12Builder();
        pfx.AddSafeContentsUnencrypted(certificates);
        pfx.AddSafeContentsUnencrypted(key);
        // Sealing must come after both safe contents have been added, because the builder accepts
        // no more contents once sealed.
        pfx.SealWithMac((pin ?? string.Empty).AsSpan(), HashAlgorithmName.SHA256, 1000);
        File.WriteAllBytes(Path.Combine(folder, name + ".pfx"), pfx.Encode());
        return certificate;
    }

    /// <summary>
    /// Deletes the folder recursively but leaves the environment variable pointing at the deleted
    /// path.
    /// </summary>
    public void Dispose() => Directory.Delete(Root, true);
}
