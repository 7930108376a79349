/*
 * Looks up certificates in a Windows certificate store through the CAPICOM and CAdESCOM COM
 * libraries and uses them to encrypt and decrypt enveloped data, create and verify detached
 * CAdES-BES signatures, sign XML from a caller-built template, and hash data. Certificate-based
 * operations resolve their certificate through FindAndVerifyCertificate, which first tries a
 * process-wide serial-number-to-thumbprint cache and otherwise walks the store by index, filling
 * the cache when it finds a match. Each method registers the COM objects it creates with a
 * ComScope; a certificate handed back from a helper is detached from the helper's scope and
 * tracked again by the caller's. A static flag shared by every instance turns thumbprint lookup
 * off for the whole process once the provider shows it cannot search that way. Signing errors
 * raised as ExternalException are matched on their hexadecimal error code and either rethrown or
 * replaced by an exception naming the certificate serial number and end date.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Serilog;

namespace CYRIBEX.TransitAgent.Security.CryptoPro;

public sealed class CryptoProServiceWindows : CryptoProService
{
    /// <summary>
    /// Compared as strings against ExternalException.ErrorCode formatted with "X" in the catch
    /// blocks of CreateSign and SignXml.
    /// </summary>
    private const string CertificateExpiredCode = "80090010";
    private const string LicenseExpiredCode = "8007065b";

    /// <summary>
    /// Resolves and checks the certificate, then copies plain values out of the COM certificate and
    /// its public key into a CertificateContent before the scope is disposed; Algorithm is the OID
    /// value string of the public key algorithm.
    /// </summary>
    public override ICertificateContent FindCertificate(ICertificateInfo query)
    {
        using var scope = new ComScope();

        // FindAndVerifyCertificate detaches the certificate from its own scope, so it must be
        // tracked here to hand ownership to this method's scope.
        var certificate = scope.Track(FindAndVerifyCertificate(query));
        var certificatePublicKey = scope.Track(certificate.PublicKey());

        return new CertificateContent
        {
            SerialNumber = certificate.SerialNumber,
            IssuerName = certificate.IssuerName,
            SubjectName = certificate.SubjectName,
            ValidFromDate = certificate.ValidFromDate,
            ValidToDate = certificate.ValidToDate,
            Algorithm = certificatePublicKey.Algorithm.Value
        };
    }

    /// <summary>
    /// Returns every certificate in the queried store, optionally filtered to those usable for
    /// signing. Each certificate is tracked in a scope created for that iteration, so it is
    /// released at the end of the iteration, including when it is skipped with continue.
    /// </summary>
    public override List<ICertificateContent> ListAvailableCertificates(ICertificateInfo query)
    {
        EnsureIfQueryCorrect(query);

        var certificates = new List<ICertificateContent>();
        // foreach disposes the iterator when the loop ends or throws, which runs
        // EnumerateCertificates' finally blocks and closes the store.
        foreach (CAPICOM.ICertificate2 certificate in EnumerateCertificates(query.CryptoProCertificateLocation))
        {
            using var scope = new ComScope();

            scope.Track(certificate);

            // When private keys are required, certificates without a private key or without
            // digital signature usage are skipped silently instead of failing the whole listing as
            // FindAndVerifyCertificate would.
            if (query.HasPrivateKey && !IsCertificateCorrect(certificate))
            {
                continue;
            }

            // Both private-key dates stay null when the certificate has no private key or the
            // extension is missing or unreadable.
            var (privateValidFrom, privateValidTo) = GetPrivateValidDates(certificate);
            var certificatePublicKey = scope.Track(certificate.PublicKey());

            certificates.Add(new CertificateContent
            {
                IssuerName = certificate.IssuerName,
                SerialNumber = certificate.SerialNumber,
                SubjectName = certificate.SubjectName,
                ValidFromDate = certificate.ValidFromDate,
                ValidToDate = certificate.ValidToDate,
                ValidFromPrivateDate = privateValidFrom,
                ValidToPrivateDate = privateValidTo,
                Algorithm = certificatePublicKey.Algorithm.Value
            });
        }

        return certificates;
    }

    /// <summary>
    /// The input is base64; CADESCOM_BASE64_TO_BINARY makes the object decode it, so the raw bytes
    /// are enveloped for every recipient, and the result comes back base64 encoded.
    /// </summary>
    public override string Encrypt(string data, params ICertificateInfo[] queries)
    {
        using var scope = new ComScope();

        var cpEnvelopedData = scope.Track(new CAdESCOM.CPEnvelopedData
        {
            ContentEncoding = CAdESCOM.CADESCOM_CONTENT_ENCODING_TYPE.CADESCOM_BASE64_TO_BINARY,
            Content = data
        });

        var recipients = scope.Track(cpEnvelopedData.Recipients);
        // Every query must resolve to a certificate; the first one not found or failing the
        // private-key checks throws before anything is encrypted.
        foreach (var query in queries)
        {
            var certificate = scope.Track(FindAndVerifyCertificate(query));
            recipients.Add(certificate);
        }

        using (new CryptoOperationTimer("COM CPEnvelopedData.Encrypt"))
        {
            return cpEnvelopedData.Encrypt(CAPICOM.CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BASE64);
        }
    }

    /// <summary>
    /// Decrypts a base64 enveloped message; Content is then read back under the same base64 content
    /// encoding set on the object.
    /// </summary>
    public override string Decrypt(string data, ICertificateInfo query = null)
    {
        using var scope = new ComScope();

        var cpEnvelopedData = scope.Track(new CAdESCOM.CPEnvelopedData
        {
            ContentEncoding = CAdESCOM.CADESCOM_CONTENT_ENCODING_TYPE.CADESCOM_BASE64_TO_BINARY
        });

        using (new CryptoOperationTimer("COM CPEnvelopedData.Decrypt"))
        {
            cpEnvelopedData.Decrypt(data);
        }

        return cpEnvelopedData.Content;
    }

    /// <summary>
    /// With an empty or whitespace signature a new detached CAdES-BES signature is made over data;
    /// otherwise the given signature is verified against data and a co-signature is added to it.
    /// The certificate's end date is checked locally before any COM signing call.
    /// </summary>
    public override string CreateSign(string data, ICertificateInfo query, string signature = null, string pin = null, bool transportSigning = false)
    {
        // Declared outside the using block so signedData is still readable after the scope is
        // disposed.
        CAPICOM.ICertificate2 certificate;
        CAdESCOM.CPSigner cpSigner;
        string signedData;

        using (var scope = new ComScope())
        {
            certificate = scope.Track(FindAndVerifyCertificate(query));

            // Throws before signing when ValidToDate is earlier than the local current time, with
            // a transport-specific message when transportSigning is set.
            CheckCertificateValid(certificate, transportSigning);

            cpSigner = scope.Track(new CAdESCOM.CPSigner
            {
                Certificate = certificate,
                Options = CAPICOM.CAPICOM_CERTIFICATE_INCLUDE_OPTION.CAPICOM_CERTIFICATE_INCLUDE_END_ENTITY_ONLY
            });

            // The PIN is applied only when supplied; otherwise the key container's own PIN
            // handling is left as is.
            if (!string.IsNullOrEmpty(pin))
            {
                cpSigner.KeyPin = pin;
            }

            signedData = string.Empty;
            try
            {
                using (new CryptoOperationTimer("COM CreateSign (" + (string.IsNullOrWhiteSpace(signature) ? "SignCades" : "CoSignCades") + ")"))
                {
                    signedData = string.IsNullOrWhiteSpace(signature)
                        ? SignCades(data, cpSigner)
                        : CoSignCades(data, cpSigner, signature);
                }
            }
            catch (ExternalException ex)
            {
                // A negative HRESULT held in an int formats as eight hex digits, for example the
                // int value of 0x80090010 gives "80090010", which is how it can match the
                // constants above.
                var errorCode = ex.ErrorCode.ToString("X");
                switch (errorCode)
                {
                    case CertificateExpiredCode:
                        {
                            // For a transport signature the exception is thrown here; for an
                            // ordinary one the break leads to the general expiry exception after
                            // the switch.
                            if (transportSigning)
                            {
                                throw new Exception(
                                    $"Не удалось подписать транспортным сертификатом: истек срок действия пользовательского сертификата ЭЦП {certificate.SerialNumber} Cрок действия до {certificate.ValidToDate}. Обратитесь к администратору системы для добавления нового сертификата",
                                    ex);
                            }

                            break;
                        }

                    case LicenseExpiredCode:
                        {
                            throw new Exception("");
                        }

                    default:
                        // Any other error code is rethrown unchanged, keeping the original
                        // exception and stack trace.
                        throw;
                }

                // Reached only through the break in the expiry case for non-transport signing; the
                // COM exception is kept as the inner exception.
                throw new Exception($"Не удалось подписать: истек срок действия пользовательского сертификата ЭЦП {certificate.SerialNumber} Срок действия до {certificate.ValidToDate}. Обратитесь к администратору системы для добавления нового сертификата", ex);
            }
        }

        // An empty result from either signing path counts as a failure.
        if (string.IsNullOrEmpty(signedData))
        {
            throw new Exception("Sign error");
        }

        return signedData;
    }

    /// <summary>
    /// Resolves and checks the certificate, builds template arguments from it with Map, lets the
    /// caller's factory produce the XML template, and has SignedXML fill in that template's
    /// signature at SignXPath. The result is passed through RepairTruncatedX509Certificate before
    /// it is returned.
    /// </summary>
    public override string SignXml(SignXmlArguments signXmlArguments, string pinCode)
    {
        CAPICOM.ICertificate2 certificate;
        string signedData;
        CAdESCOM.SignedXML signedXml;
        CAdESCOM.CPSigner cpSigner;

        using (var scope = new ComScope())
        {
            certificate = scope.Track(FindAndVerifyCertificate(signXmlArguments.Query));

            CheckCertificateValid(certificate);

            // ComputeSignatureParameters picks the signature and digest methods from the
            // certificate's key algorithm, so the template always matches the key that will sign
            // it.
            var template = signXmlArguments.XmlTemplateFactory(Map(certificate, signXmlArguments));
            if (template == null)
            {
                throw new Exception("Failed to create template for server sign");
            }

            // The template signature type tells SignedXML to fill in the Signature element already
            // present in Content rather than add a new one.
            signedXml = scope.Track(new CAdESCOM.SignedXML
            {
                Content = template,
                SignatureType = CAdESCOM.CADESCOM_XML_SIGNATURE_TYPE.CADESCOM_XML_SIGNATURE_TYPE_TEMPLATE
            });

            cpSigner = scope.Track(new CAdESCOM.CPSigner { Certificate = certificate });

            if (!string.IsNullOrEmpty(pinCode))
            {
                cpSigner.KeyPin = pinCode;
            }

            signedData = string.Empty;
            try
            {
                using (new CryptoOperationTimer("COM SignedXML.Sign"))
                {
                    signedData = signedXml.Sign(cpSigner, signXmlArguments.SignXPath);
                }
            }
            catch (ExternalException ex)
            {
                // Without a default branch, any unmatched code falls through to the rethrow below.
                var errorCode = ex.ErrorCode.ToString("X");
                switch (errorCode)
                {
                    case CertificateExpiredCode:
                        {
                            throw new Exception($"Не удалось подписать: истек срок действия пользовательского сертификата ЭЦП {certificate.SerialNumber} Срок действия до {certificate.ValidToDate}. Обратитесь к администратору системы для добавления нового сертификата", ex);
                        }

                    case LicenseExpiredCode:
                        {
                            throw new Exception("");
                        }
                }
                // Rethrows the original COM exception for every code the switch does not handle.
                throw;
            }

            if (string.IsNullOrEmpty(signedData))
            {
                throw new Exception("Sign error");
            }

            // Runs inside the using block because the repair exports the COM certificate, which
            // has to still be tracked and alive at that point.
            return RepairTruncatedX509Certificate(signedData, certificate);
        }
    }

    /// <summary>
    /// Replaces a truncated <c>X509Certificate</c> element content with the complete Base64 encoded
    /// certificate obtained from the certificate store. A truncated element is detected by its content
    /// being a non-empty, strictly shorter prefix of the full Base64 encoded certificate.
    /// </summary>
    private static string RepairTruncatedX509Certificate(string signedXml, CAPICOM.ICertificate2 certificate)
    {
        // The export may be wrapped across lines; removing all whitespace gives one continuous
        // string for an exact character prefix comparison.
        var fullBase64 = Regex.Replace(certificate.Export(CAPICOM.CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BASE64), @"\s", string.Empty);

        return X509CertificateElementRegex.Replace(signedXml, match =>
        {
            // Whitespace inside the element is removed as well, so content wrapped over several
            // lines still compares correctly.
            var embeddedBase64 = Regex.Replace(match.Groups["content"].Value, @"\s", string.Empty);

            // Example: if the embedded content is the first 1000 characters of a 1500-character
            // export, all three conditions hold and it is replaced; a complete copy or a different
            // certificate fails the length or prefix test.
            if (embeddedBase64.Length > 0
                && embeddedBase64.Length < fullBase64.Length
                && fullBase64.StartsWith(embeddedBase64, StringComparison.Ordinal))
            {
                // The opening and closing tags, including any namespace prefix, are kept verbatim;
                // only the content is replaced, now without line wrapping.
                return match.Groups["open"].Value + fullBase64 + match.Groups["close"].Value;
            }

            // Elements that are empty, complete or belong to another certificate are left exactly
            // as they were.
            return match.Value;
        });
    }

    /// <summary>
    /// <see cref="StringWriter"/> that reports a given encoding instead of the fixed UTF-16 default
    /// inherited from <see cref="StringWriter"/>.
    /// </summary>
    private sealed class EncodingStringWriter : StringWriter
    {
        public EncodingStringWriter(Encoding encoding) => Encoding = encoding;

        /// <summary>
        /// XDocument.Save to a TextWriter writes the writer's Encoding into the XML declaration, so
        /// overriding it keeps the declared encoding instead of utf-16 in the saved text.
        /// </summary>
        public override Encoding Encoding { get; }
    }

    /// <summary>
    /// Creates a <see cref="StringWriter"/> whose <see cref="StringWriter.Encoding"/> matches the encoding
    /// declared in the document's XML declaration, falling back to UTF-8 when there is no declaration.
    /// </summary>
    private static StringWriter CreateDeclarationMatchingWriter(XDocument xml)
    {
        // A missing declaration or an empty encoding attribute both give UTF-8.
        var declaredEncoding = xml.Declaration?.Encoding;

        // Encoding.GetEncoding throws for a name it does not know; VerifyXml calls this inside its
        // try, so such a document is reported as not valid.
        return new EncodingStringWriter(string.IsNullOrEmpty(declaredEncoding)
            ? Encoding.UTF8
            : Encoding.GetEncoding(declaredEncoding));
    }

    /// <summary>
    /// Serializes the document to text and verifies its XML signature at xpath, where the empty
    /// default is passed straight to SignedXML.Verify. Success returns true with the signers'
    /// serial numbers; any exception, including a failed verification, is logged at debug level and
    /// returns false with a null array.
    /// </summary>
    public override (bool isValid, string[] serialNumberSigners) VerifyXml(XDocument xml, string xpath = "")
    {
        using var scope = new ComScope();

        var signedXml = scope.Track(new CAdESCOM.SignedXML());

        try
        {
            var xmlText = string.Empty;

            using (var writer = CreateDeclarationMatchingWriter(xml))
            {
                // DisableFormatting keeps the whitespace exactly as it is in the document, since
                // added indentation would change the bytes covered by the signature digests.
                xml.Save(writer, SaveOptions.DisableFormatting);
                xmlText = writer.ToString();
            }

            using (new CryptoOperationTimer("COM SignedXML.Verify"))
            {
                signedXml.Verify(xmlText, xpath);
            }

            var signers = scope.Track(signedXml.Signers);

            return (true, ReadSignerSerialNumbers(signers));
        }
        catch (Exception e)
        {
            Log.Debug(e, "XML signature verification failed");

            return (false, null);
        }
    }

    /// <summary>
    /// Verifies a detached CAdES-BES signature, with both sign and dataToVerify given as base64.
    /// Like VerifyXml, any exception becomes (false, null) after a debug log entry.
    /// </summary>
    public override (bool isValid, string[] serialNumberSigners) VerifySign(string sign, string dataToVerify)
    {
        using var scope = new ComScope();

        var signedData = scope.Track(new CAdESCOM.CadesSignedData
        {
            ContentEncoding = CAdESCOM.CADESCOM_CONTENT_ENCODING_TYPE.CADESCOM_BASE64_TO_BINARY,
            Content = dataToVerify
        });

        try
        {
            using (new CryptoOperationTimer("COM CadesSignedData.VerifyCades"))
            {
                signedData.VerifyCades(
                    SignedMessage: sign,
                    CadesType: CAdESCOM.CADESCOM_CADES_TYPE.CADESCOM_CADES_BES,
                    bDetached: true);
            }

            var signers = scope.Track(signedData.Signers);

            return (true, ReadSignerSerialNumbers(signers));
        }
        catch (Exception e)
        {
            Log.Debug(e, "CAdES signature verification failed");

            return (false, null);
        }
    }

    /// <summary>
    /// CAPICOM collections are indexed from 1, so items 1..count are written to slots i - 1; for
    /// two signers, signers[1] goes to slot 0 and signers[2] to slot 1, and zero signers give an
    /// empty array.
    /// </summary>
    private static string[] ReadSignerSerialNumbers(CAPICOM.Signers signers)
    {
        using var scope = new ComScope();

        var count = signers.Count;
        var serialNumbers = new string[count];

        for (var i = 1; i <= count; i++)
        {
            var signer = scope.Track((CAPICOM.ISigner2)signers[i]);
            var certificate = scope.Track(signer.Certificate);

            serialNumbers[i - 1] = certificate.SerialNumber;
        }

        return serialNumbers;
    }

    /// <summary>
    /// The bytes are passed as base64 with CADESCOM_BASE64_TO_BINARY, so the object decodes them
    /// and hashes the raw bytes; the hash is read back from Value.
    /// </summary>
    public override string GetHexFileHash(byte[] blob, DigestAlgorithm algorithm = DigestAlgorithm.Gost_34_11_2012_512)
    {
        using var scope = new ComScope();

        var cpHashedData = scope.Track(new CAdESCOM.CPHashedData());
        // The cast works only because each DigestAlgorithm member has the same numeric value as
        // the matching CAPICOM hash algorithm constant.
        cpHashedData.Algorithm = (CAPICOM.CAPICOM_HASH_ALGORITHM)algorithm;
        cpHashedData.DataEncoding = CAdESCOM.CADESCOM_CONTENT_ENCODING_TYPE.CADESCOM_BASE64_TO_BINARY;

        var base64 = Convert.ToBase64String(blob);
        using (new CryptoOperationTimer("COM CPHashedData.Hash"))
        {
            cpHashedData.Hash(base64);
        }

        return cpHashedData.Value;
    }

    /// <summary>
    /// A null certificate passes; otherwise ValidToDate is compared with the local current time,
    /// and the exception message depends on transportSigning.
    /// </summary>
    private void CheckCertificateValid(CAPICOM.ICertificate2 certificate, bool transportSigning = false)
    {
        if (certificate != null && certificate.ValidToDate < DateTime.Now)
        {
            if (transportSigning)
            {
                throw new Exception(
                    $"Не удалось подписать транспортным сертификатом: истек срок действия пользовательского сертификата ЭЦП {certificate.SerialNumber} Срок действия до {certificate.ValidToDate}. Обратитесь к администратору системы для добавления нового сертификата");
            }
            else
            {
                throw new Exception(
                    $"Не удалось подписать: истек срок действия пользовательского сертификата ЭЦП {certificate.SerialNumber} Срок действия до {certificate.ValidToDate}. Обратитесь к администратору системы для добавления нового сертификата");
            }
        }
    }

    /// <summary>
    /// Builds the arguments for the caller's XML template factory from the certificate, which stays
    /// owned by the caller's scope; only the public key object is tracked here.
    /// </summary>
    private CreateXmlTemplateArguments Map(CAPICOM.ICertificate2 certificate, SignXmlArguments signXmlArguments)
    {
        using var scope = new ComScope();

        var certificatePublicKey = scope.Track(certificate.PublicKey());
        var (signatureMethod, digestMethod) = ComputeSignatureParameters(certificatePublicKey.Algorithm.Value);

        return new CreateXmlTemplateArguments
        {
            Document = signXmlArguments.Xml,
            SignatureMethod = signatureMethod,
            DigestMethod = digestMethod,
            CanonicalizationMethod = signXmlArguments.CanonicalizationMethod,
            CertificateSerialNumber = signXmlArguments.ConvertSerialNumberToDecimal
                ? SecurityHelper.HexToDecimal(certificate.SerialNumber)
                : certificate.SerialNumber,
            CertificateIssuerName = certificate.IssuerName,
            PhaseNumber = signXmlArguments.PhaseNumber
        };
    }

    /// <summary>
    /// Validates the query, finds the certificate by serial number and, when a private key is
    /// required, checks it can sign. The certificate is detached before returning, so each caller
    /// has to track it in its own scope; if the checks throw, it stays in this scope and is not
    /// returned.
    /// </summary>
    private CAPICOM.ICertificate2 FindAndVerifyCertificate(ICertificateInfo query)
    {
        EnsureIfQueryCorrect(query);

        using var scope = new ComScope();

        // A null result means neither the thumbprint cache nor the store scan found the serial
        // number.
        var certificate = scope.Track(FindCertificateBySerialNumber(query.CryptoProCertificateLocation, query.SerialNumber))
                          ?? throw new Exception("There is no certificate with serial number " + query.SerialNumber);

        if (query.HasPrivateKey)
        {
            EnsureIfCertificateCorrect(certificate);
        }

        return scope.Detach(certificate);
    }

    /// <summary>
    /// Locates a certificate by its serial number. The lookup prefers the cached thumbprint (which maps to a
    /// <c>CAPICOM.Certificates.Find(SHA1 hash)</c> call) and falls back to a positional scan of the
    /// store only when the thumbprint lookup is unavailable or stale.
    /// </summary>
    private static CAPICOM.ICertificate2 FindCertificateBySerialNumber(CertificateLocation location, string serialNumber)
    {
        // The flag is checked first, so once thumbprint search is turned off the cache is never
        // consulted again.
        if (_thumbprintSearchSupported && ThumbprintCache.TryGet(location, serialNumber, out var thumbprint))
        {
            var cached = FindCertificateByThumbprint(location, thumbprint);
            if (cached != null)
            {
                return cached;
            }

            // A cached thumbprint that no longer resolves (the certificate was removed or
            // replaced, or Find failed) is dropped, and the scan below stores a fresh one while
            // thumbprint search is still supported.
            ThumbprintCache.Invalidate(location, serialNumber);
        }

        return ScanStoreForSerialNumber(location, serialNumber);
    }

    /// <summary>
    /// Finds the certificate in the store matching <paramref name="thumbprint"/>. Returns <c>null</c> when
    /// the certificate cannot be found any more (the cached thumbprint is then stale), so the caller can
    /// fall back to a full store scan. When the provider cannot search by thumbprint, the capability is
    /// turned off for the remainder of the process so every later lookup goes straight to the scan path.
    /// </summary>
    private static CAPICOM.ICertificate2 FindCertificateByThumbprint(CertificateLocation location, string thumbprint)
    {
        using var scope = new ComScope();

        // The store is closed in the finally block whichever way this method exits, including an
        // exception outside the catch filter.
        var store = scope.Track(OpenStore(location));

        try
        {
            var certificates = scope.Track((CAPICOM.Certificates)store.Certificates);

            CAPICOM.Certificates found;
            try
            {
                found = scope.Track(certificates.Find(CAPICOM.CAPICOM_CERTIFICATE_FIND_TYPE.CAPICOM_CERTIFICATE_FIND_SHA1_HASH, thumbprint));
            }
            catch (Exception e) when (e is COMException or NotImplementedException or NotSupportedException)
            {
                // Only provider errors classed as unsupported turn thumbprint search off for the
                // process; other failures just fall back to the scan for this lookup.
                if (IsThumbprintSearchUnsupported(e))
                {
                    _thumbprintSearchSupported = false;
                    Log.Warning(e, "CAPICOM thumbprint search is not supported, falling back to full store scan");
                }
                else
                {
                    Log.Debug(e, "CAPICOM thumbprint search failed, falling back to full store scan");
                }

                return null;
            }

            // The first match sits at index 1; it is not registered with this scope, so it is left
            // for the caller to track.
            return found.Count > 0 ? (CAPICOM.ICertificate2)found[1] : null;
        }
        finally
        {
            store.Close();
        }
    }

    /// <summary>
    /// A failed <c>Find</c> means the provider cannot search by thumbprint when the exception is not a
    /// <see cref="COMException"/> or carries one of the HRESULTs listed in <c>SearchUnsupportedHResults</c>.
    /// </summary>
    private static bool IsThumbprintSearchUnsupported(Exception e)
    {
        // NotImplementedException and NotSupportedException, the other exceptions the caller's
        // filter lets through, always count as unsupported.
        if (e is not COMException comException)
        {
            return true;
        }

        // Example: a COMException whose HResult is one of the listed values returns true and
        // clears the flag; any other HResult returns false, leaving the flag set.
        return Array.IndexOf(SearchUnsupportedHResults, comException.HResult) >= 0;
    }

    /// <summary>
    /// Fallback used when the thumbprint lookup is unavailable. Walks the store with positional access
    /// (<c>Certificates[i]</c>) and detaches the matching certificate so it survives the scope cleanup.
    /// </summary>
    private static CAPICOM.ICertificate2 ScanStoreForSerialNumber(CertificateLocation location, string serialNumber)
    {
        using var scope = new ComScope();

        var store = scope.Track(OpenStore(location));

        try
        {
            var certificates = scope.Track(store.Certificates);
            // The count is read once, and the loop uses 1-based positions as CAPICOM requires.
            var count = certificates.Count;

            for (var i = 1; i <= count; i++)
            {
                // A scope per certificate releases every non-matching certificate at the end of
                // its own iteration instead of holding the whole store's worth until the scan
                // ends.
                using var certScope = new ComScope();
                var certificate = certScope.Track((CAPICOM.ICertificate2)certificates[i]);

                // Compared ignoring case so hexadecimal serial numbers written in different letter
                // case still match.
                if (!string.Equals(certificate.SerialNumber, serialNumber, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // Thumbprints are cached only while thumbprint search is still supported, since
                // otherwise the cache is never read.
                if (_thumbprintSearchSupported)
                {
                    ThumbprintCache.Set(location, serialNumber, certificate.Thumbprint);
                }

                // Detached from the per-certificate scope so the match stays alive after this
                // iteration's scope is disposed.
                return certScope.Detach(certificate);
            }

            return null;
        }
        finally
        {
            store.Close();
        }
    }

    /// <summary>
    /// Lazy iterator: the store is opened only when enumeration starts, and each certificate is
    /// yielded untracked, so the consumer owns it. The finally blocks run when the consumer
    /// disposes the enumerator, releasing the collection first and then closing and releasing the
    /// store.
    /// </summary>
    private IEnumerable<CAPICOM.ICertificate2> EnumerateCertificates(CertificateLocation location)
    {
        var store = OpenStore(location);

        try
        {
            var certificates = (CAPICOM.Certificates)store.Certificates;
            var count = certificates.Count;

            try
            {
                for (var i = 1; i <= count; i++)
                {
                    yield return (CAPICOM.ICertificate2)certificates[i];
                }
            }
            finally
            {
                ComScope.ReleaseComObject(certificates);
            }
        }
        finally
        {
            store.Close();
            ComScope.ReleaseComObject(store);
        }
    }

    private static CAPICOM.Store OpenStore(CertificateLocation location)
    {
        // Any location other than CurrentUser maps to the local machine store.
        var storeLocation = location.Location == StoreLocation.CurrentUser
            ? CAPICOM.CAPICOM_STORE_LOCATION.CAPICOM_CURRENT_USER_STORE
            : CAPICOM.CAPICOM_STORE_LOCATION.CAPICOM_LOCAL_MACHINE_STORE;

        // The "G" format gives the enum member's name, for example a member named My gives "My".
        var storeName = location.Store.ToString("G");
        var certificateStore = new CAPICOM.Store();

        using (new CryptoOperationTimer($"COM Store.Open ({storeLocation}/{storeName})"))
        {
            // Opening existing stores only means a missing store makes Open fail instead of
            // creating an empty one.
            certificateStore.Open(storeLocation, storeName, CAPICOM.CAPICOM_STORE_OPEN_MODE.CAPICOM_STORE_OPEN_EXISTING_ONLY);
        }

        return certificateStore;
    }

    /// <summary>
    /// Throws when the certificate has no private key and, after that, when its key usage does not
    /// allow digital signatures; both messages include the serial number.
    /// </summary>
    private void EnsureIfCertificateCorrect(CAPICOM.ICertificate2 certificate)
    {
        using var scope = new ComScope();

        if (!certificate.HasPrivateKey())
        {
            throw new Exception("Signing certificate " + certificate.SerialNumber + " has no private key");
        }

        var keyUsage = scope.Track(certificate.KeyUsage());

        if (!keyUsage.IsDigitalSignatureEnabled)
        {
            throw new Exception("Signing certificate " + certificate.SerialNumber + " cannot be used for digital signature");
        }
    }

    /// <summary>
    /// Turns any exception from the checks into false so the listing can filter certificates
    /// instead of failing.
    /// </summary>
    private bool IsCertificateCorrect(CAPICOM.ICertificate2 certificate)
    {
        try
        {
            EnsureIfCertificateCorrect(certificate);

            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Creates a new CAdES-BES signature over the base64-decoded data; the final true makes it
    /// detached, so the content itself is not included.
    /// </summary>
    private string SignCades(string data, CAdESCOM.CPSigner cpSigner)
    {
        using var scope = new ComScope();

        var signedData = scope.Track(new CAdESCOM.CadesSignedData
        {
            ContentEncoding = CAdESCOM.CADESCOM_CONTENT_ENCODING_TYPE.CADESCOM_BASE64_TO_BINARY,
            Content = data
        });

        using (new CryptoOperationTimer("COM CadesSignedData.SignCades"))
        {
            return signedData.SignCades(cpSigner, CAdESCOM.CADESCOM_CADES_TYPE.CADESCOM_CADES_BES, true);
        }
    }

    /// <summary>
    /// VerifyCades loads the existing detached signature into the object and checks it against the
    /// data, so a signature that fails verification throws before anything is co-signed.
    /// </summary>
    private string CoSignCades(string data, CAdESCOM.CPSigner cpSigner, string signature)
    {
        using var scope = new ComScope();

        var signedData = scope.Track(new CAdESCOM.CadesSignedData
        {
            ContentEncoding = CAdESCOM.CADESCOM_CONTENT_ENCODING_TYPE.CADESCOM_BASE64_TO_BINARY,
            Content = data
        });

        using (new CryptoOperationTimer("COM CadesSignedData.VerifyCades (CoSign)"))
        {
            signedData.VerifyCades(
                SignedMessage: signature,
                CadesType: CAdESCOM.CADESCOM_CADES_TYPE.CADESCOM_CADES_BES,
                bDetached: true);
        }

        using (new CryptoOperationTimer("COM CadesSignedData.CoSignCades"))
        {
            // Adds this signer to the signature just loaded and returns the combined signature.
            return signedData.CoSignCades(cpSigner, CAdESCOM.CADESCOM_CADES_TYPE.CADESCOM_CADES_BES);
        }
    }

    /// <summary>
    /// Reads the private key validity dates from a certificate extension, returning nulls when
    /// there is no private key, no such extension, or any failure, which is logged instead of
    /// thrown.
    /// </summary>
    private (DateTime?, DateTime?) GetPrivateValidDates(CAPICOM.ICertificate2 certificate)
    {
        DateTime? validFromPrivateDate = null;
        DateTime? validToPrivateDate = null;

        if (!certificate.HasPrivateKey())
        {
            return (validFromPrivateDate, validToPrivateDate);
        }

        try
        {
            // The certificate is exported from CAPICOM and reloaded as an X509Certificate2 to read
            // its extensions through .NET.
            using var x509 = new X509Certificate2(Convert.FromBase64String(certificate.Export(CAPICOM.CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BASE64)));

            var extension = x509.Extensions.FirstOrDefault(a => a.Oid.Value == PrivateKeyValidDatesOid);

            if (extension == null)
            {
                return (validFromPrivateDate, validToPrivateDate);
            }

            // The raw extension bytes are decoded as UTF-8 text and searched with the date
            // pattern; the first match is taken as the start date and the second as the end date.
            var matches = Regex.Matches(Encoding.UTF8.GetString(extension.RawData), PrivateKeyValidDatesPattern);

            // Example: an extension yielding one or three matches throws here, is logged below,
            // and both dates are returned as null.
            if (matches.Count != 2)
            {
                throw new ArgumentException(IncorrectOidValueMessage);
            }

            validFromPrivateDate = GetDate(matches[0].Groups[1].Value);
            // If this second parse throws, the start date set on the line above is still returned,
            // paired with a null end date.
            validToPrivateDate = GetDate(matches[1].Groups[1].Value);
        }
        catch (Exception e)
        {
            Log.Error(e, FailedGetValidDatesMessage);
        }

        return (validFromPrivateDate, validToPrivateDate);
    }

    // Cached "SerialNumber -> Thumbprint" index used to locate a certificate without scanning the
    // whole CryptoPro store; see FindCertificateBySerialNumber and CertificateThumbprintCache.
    private static readonly CertificateThumbprintCache ThumbprintCache = new();

    // COM HRESULTs that mark the thumbprint search as unsupported:
    // E_NOTIMPL (0x80004001), E_NOINTERFACE (0x80004002), DISP_E_MEMBERNOTFOUND (0x80020003) and
    // DISP_E_UNKNOWNNAME (0x80020006).
    private static readonly int[] SearchUnsupportedHResults = { unchecked((int)0x80004001), unchecked((int)0x80004002), unchecked((int)0x80020003), unchecked((int)0x80020006) };

    // Cleared for the rest of the process once the provider proves unable to resolve a certificate by
    // its SHA1 thumbprint, so later lookups go straight to the store scan.
    private static volatile bool _thumbprintSearchSupported = true;

    // Matches an unprefixed or namespace-prefixed X509Certificate element (e.g. <X509Certificate> or <ds:X509Certificate>).
    // The opening/closing tags are captured in separate groups so that only the Base64 content is replaced,
    // while the rest of the document (whitespace, indentation, other elements) is left untouched.
    private static readonly Regex X509CertificateElementRegex = new(
        @"(?<open><(?:[\w.-]+:)?X509Certificate>)(?<content>[^<]*)(?<close></(?:[\w.-]+:)?X509Certificate>)",
        RegexOptions.Compiled | RegexOptions.Singleline);
}
