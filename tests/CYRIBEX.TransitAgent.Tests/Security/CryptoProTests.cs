/*
 * Runs the CryptoPro cryptography service end to end against the certificate folder built by the
 * shared CryptoProStore fixture. It covers listing and finding certificates, detached signing with
 * and without a PIN, co-signing, refusing an expired certificate, enveloped XML signing from a
 * template the caller builds, encryption to several recipients, GOST file hashing, and mapping key
 * algorithms to XML signature URIs. Every lookup goes through Query, which turns a generated
 * certificate into a CurrentUser/My query by its hex serial. The fixture is created once for the
 * class, so all tests share the same store, and none of them modifies it.
 */
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using CYRIBEX.TransitAgent.Security;
using CYRIBEX.TransitAgent.Security.CryptoPro;

namespace CYRIBEX.TransitAgent.Tests.Security;

/// <summary>
/// The CryptoPro provider through the managed stand-in of its COM classes, on a store folder of
/// GOST certificates made by CryptoProStore.
/// </summary>
public class CryptoProTests : IClassFixture<CryptoProStore>
{
    /// <summary>
    /// Signing and verification take Base64 text, so the payload is encoded once and reused across
    /// tests.
    /// </summary>
    private static readonly string Data = Convert.ToBase64String("payment order 42"u8.ToArray());
    private readonly CryptoProStore _store;
    private readonly ICryptographyService _service = CryptographyServices.CryptoPro;

    public CryptoProTests(CryptoProStore store) => _store = store;

    private static ICertificateInfo Query(Org.BouncyCastle.X509.X509Certificate certificate)
        => CertificateQueries.GetCryptoProCertificate(StoreLocation.CurrentUser, StoreName.My, CryptoProStore.Serial(certificate));

    [Fact]
    public void ListsCertificatesAndFindsOneBySerial()
    {
        var list = _service.ListAvailableCertificates(
            CertificateQueries.ListCryptoProCertificates(StoreLocation.CurrentUser, StoreName.My, true));

        // Both sides are sorted, so only the set of serials matters, not the listing order. All
        // four certificates must appear, the expired one included.
        Assert.Equal(
            new[] { _store.Signer256, _store.Signer512, _store.Signer2001, _store.Expired }.Select(CryptoProStore.Serial).Order(),
            list.Select(c => c.SerialNumber).Order());
        var listed = list.Single(c => c.SerialNumber == CryptoProStore.Serial(_store.Signer256));
        // The private key dates come from the PrivateKeyUsagePeriod extension the fixture wrote,
        // compared at midnight.
        Assert.Equal(new DateTime(2024, 1, 31), listed.ValidFromPrivateDate);
        Assert.Equal(new DateTime(2026, 2, 28), listed.ValidToPrivateDate);

        var found = _service.FindCertificate(Query(_store.Signer256));
        Assert.Contains("Test signer256", found.SubjectName);
        // Algorithm holds the key algorithm as a dotted OID string, which
        // ComputeSignatureParameters maps later.
        Assert.Equal("1.2.643.7.1.1.1.1", found.Algorithm);
    }

    [Fact]
    public void ReadmeExample_SignsWithCryptoProAndVerifies()
    {
        string serialNumber = CryptoProStore.Serial(_store.Signer256), pin = CryptoProStore.Pin;

        // --- the README example, as written ---
        ICryptographyService cryptoPro = CryptographyServices.CryptoPro;
        ICertificateInfo certificate = CertificateQueries.GetCryptoProCertificate(StoreLocation.CurrentUser, StoreName.My, serialNumber);
        string data = Convert.ToBase64String("payment order 42"u8.ToArray());
        // pin is passed by name because the third positional parameter is an existing signature to
        // co-sign, as SignsCoSignsWithPinAndVerifiesSigners shows.
        string signature = cryptoPro.CreateSign(data, certificate, pin: pin);
        var (isValid, signers) = cryptoPro.VerifySign(signature, data);
        Console.WriteLine($"valid: {isValid}, signed by {string.Join(", ", signers)}");
        // --- end of the example ---

        Assert.True(isValid);
        // signers lists hex serials in the same form CryptoProStore.Serial produces.
        Assert.Equal(new[] { serialNumber }, signers);
    }

    [Fact]
    public void SignsCoSignsWithPinAndVerifiesSigners()
    {
        // The first signature uses the 512-bit key, which has no PIN. Passing that signature as
        // the third argument makes the second call add a signer to it rather than start a new
        // signature.
        var signature = _service.CreateSign(Data, Query(_store.Signer512));
        var coSigned = _service.CreateSign(Data, Query(_store.Signer256), signature, CryptoProStore.Pin);

        var (isValid, signers) = _service.VerifySign(coSigned, Data);

        Assert.True(isValid);
        // Signers come back in signing order: the original signer first, then the co-signer.
        Assert.Equal(new[] { CryptoProStore.Serial(_store.Signer512), CryptoProStore.Serial(_store.Signer256) }, signers);
        // Changing one character of the data makes the detached signature fail verification.
        Assert.False(_service.VerifySign(coSigned, Convert.ToBase64String("payment order 43"u8.ToArray())).isValid);
    }

    [Fact]
    public void WrongPinDoesNotSign()
    {
        // Only the failure itself is asserted, not the exception type.
        Assert.ThrowsAny<Exception>(() => _service.CreateSign(Data, Query(_store.Signer256), pin: "0000"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ExpiredCertificateIsRefused(bool transportSigning)
    {
        // Expiry is checked for both ordinary and transport signing. The refusal is a plain
        // Exception whose message names the expiry and the certificate's hex serial.
        var error = Assert.Throws<Exception>(() => _service.CreateSign(Data, Query(_store.Expired), transportSigning: transportSigning));

        Assert.Contains("истек срок действия", error.Message);
        Assert.Contains(CryptoProStore.Serial(_store.Expired), error.Message);
    }

    [Fact]
    public void SignsXmlFromTemplateAndVerifiesIt()
    {
        // Captures the arguments the service passes to the template factory so their derived
        // values can be checked afterwards.
        CreateXmlTemplateArguments? received = null;
        var signed = _service.SignXml(new SignXmlArguments
        {
            Xml = XDocument.Parse("<Doc><Data>hello</Data></Doc>"),
            Query = Query(_store.Signer256),
            CanonicalizationMethod = "http://www.w3.org/2001/10/xml-exc-c14n#",
            ConvertSerialNumberToDecimal = true,
            XmlTemplateFactory = arguments => Template(received = arguments)
        }, CryptoProStore.Pin);

        // ConvertSerialNumberToDecimal makes the template receive the serial in decimal, matching
        // BigInteger.ToString, rather than the hex form used elsewhere.
        Assert.Equal(_store.Signer256.SerialNumber.ToString(), received!.CertificateSerialNumber);
        Assert.Equal(CryptoProService.SignAlgGost3410_2012_256, received.SignatureMethod);
        // Whitespace is preserved on reparse because the signed text was written without
        // formatting, and any change to it would alter the digest.
        var (isValid, signers) = _service.VerifyXml(XDocument.Parse(signed, LoadOptions.PreserveWhitespace));
        Assert.True(isValid);
        Assert.Equal(new[] { CryptoProStore.Serial(_store.Signer256) }, signers);

        // Changing the signed content after signing must fail verification.
        var tampered = XDocument.Parse(signed.Replace(">hello<", ">hallo<"), LoadOptions.PreserveWhitespace);
        Assert.False(_service.VerifyXml(tampered).isValid);
    }

    /// <summary>
    /// Builds an enveloped XML-DSig skeleton around a copy of the input document. The Reference
    /// with an empty URI covers the whole document, and the enveloped-signature transform excludes
    /// the Signature element itself. DigestValue, SignatureValue and X509Certificate are left
    /// empty.
    /// </summary>
    private static string Template(CreateXmlTemplateArguments arguments)
    {
        XNamespace ds = "http://www.w3.org/2000/09/xmldsig#";
        var document = new XDocument(arguments.Document);
        document.Root!.Add(new XElement(ds + "Signature", new XAttribute(XNamespace.Xmlns + "ds", ds),
            new XElement(ds + "SignedInfo",
                new XElement(ds + "CanonicalizationMethod", new XAttribute("Algorithm", arguments.CanonicalizationMethod)),
                new XElement(ds + "SignatureMethod", new XAttribute("Algorithm", arguments.SignatureMethod)),
                new XElement(ds + "Reference", new XAttribute("URI", ""),
                    new XElement(ds + "Transforms",
                        new XElement(ds + "Transform", new XAttribute("Algorithm", "http://www.w3.org/2000/09/xmldsig#enveloped-signature")),
                        new XElement(ds + "Transform", new XAttribute("Algorithm", arguments.CanonicalizationMethod))),
                    new XElement(ds + "DigestMethod", new XAttribute("Algorithm", arguments.DigestMethod)),
                    new XElement(ds + "DigestValue"))),
            new XElement(ds + "SignatureValue"),
            new XElement(ds + "KeyInfo", new XElement(ds + "X509Data",
                new XElement(ds + "X509IssuerSerial",
                    new XElement(ds + "X509IssuerName", arguments.CertificateIssuerName),
                    new XElement(ds + "X509SerialNumber", arguments.CertificateSerialNumber)),
                new XElement(ds + "X509Certificate")))));
        // Serialised without formatting so that no whitespace is added to the content being
        // signed.
        return document.ToString(SaveOptions.DisableFormatting);
    }

    [Fact]
    public void EncryptsForRecipientsAndDecrypts()
    {
        // Encrypted for two recipients, the 512-bit and 2001 certificates. Decrypt is given no
        // certificate, yet must return the original Base64 text.
        var encrypted = _service.Encrypt(Data, Query(_store.Signer512), Query(_store.Signer2001));

        Assert.NotEqual(Data, encrypted);
        Assert.Equal(Data, _service.Decrypt(encrypted));
    }

    [Theory]
    [InlineData(DigestAlgorithm.Gost_34_11_2012_256, "3F539A213E97C802CC229D474C6AA32A825A360B2A933A949FD925208D9CE1BB")]
    [InlineData(DigestAlgorithm.Gost_34_11_2012_512, "8E945DA209AA869F0455928529BCAE4679E9873AB707B55315F56CEB98BEF0A7362F715528356EE83CDA5F2AAC4C6AD2BA3A715C1BCD81CB8E9F90BF4C1C1A8A")]
    public void HashesFilesWithGost(DigestAlgorithm algorithm, string expectedHex)
    {
        // The hash helpers live on the concrete CryptoProService, not on the interface, hence the
        // cast.
        var service = (CryptoProService)_service;

        // Both expected values are digests of empty input. GetHexFileHash returns upper-case hex,
        // and GetFileHash returns the same bytes as Base64.
        Assert.Equal(expectedHex, service.GetHexFileHash(Array.Empty<byte>(), algorithm));
        Assert.Equal(Convert.ToBase64String(Convert.FromHexString(expectedHex)), service.GetFileHash(Array.Empty<byte>(), algorithm));
    }

    [Fact]
    public void MapsCertificateKeyAlgorithmsToXmlSignatureAlgorithms()
    {
        string Algorithm(Org.BouncyCastle.X509.X509Certificate certificate) => _service.FindCertificate(Query(certificate)).Algorithm!;

        // Each key algorithm maps to a pair of signature and digest URIs. The 2001 key maps to the
        // GOST 34.11 pair rather than a 2012 one.
        Assert.Equal((CryptoProService.SignAlgGost3410_2012_256, CryptoProService.DigestAlgGost3410_2012_256),
            _service.ComputeSignatureParameters(Algorithm(_store.Signer256)));
        Assert.Equal((CryptoProService.SignAlgGost3410_2012_512, CryptoProService.DigestAlgGost3410_2012_512),
            _service.ComputeSignatureParameters(Algorithm(_store.Signer512)));
        Assert.Equal((CryptoProService.SignAlgGost3411, CryptoProService.DigestAlgGost3411),
            _service.ComputeSignatureParameters(Algorithm(_store.Signer2001)));
        // An identifier that none of the fixture's certificates carries raises a plain Exception
        // rather than returning a default pair.
        Assert.Throws<Exception>(() => _service.ComputeSignatureParameters("1.2.840.113549.1.1.1"));
    }
}
