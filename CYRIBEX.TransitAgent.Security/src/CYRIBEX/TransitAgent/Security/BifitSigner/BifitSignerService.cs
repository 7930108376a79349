/*
 * Signs data, lists keys and checks CMS signatures by driving a Bifit Signer session through
 * ISigner and ISession, blocking on each asynchronous call. Every operation opens its own session
 * with a using declaration, so the session is closed when the method returns or throws. The
 * session endpoints set a current keystore and key, so signing must run in this order: set the
 * keystore, optionally log in to it, select a key, optionally log in to the key, then sign. Any
 * failed response becomes a BifitSignerException carrying the service's error. The other interface
 * members throw NotSupportedException.
 */
using System.Globalization;
using System.Xml.Linq;
using CYRIBEX.TransitAgent.Security.BifitSigner.Rest;

namespace CYRIBEX.TransitAgent.Security.BifitSigner;

public class BifitSignerService : ICryptographyService
{
    private readonly ISigner _signer;

    public BifitSignerService(ISigner signer)
    {
        _signer = signer;
    }

    public (string signatureAlgorithm, string digestAlgorithm) ComputeSignatureParameters(string publicKeyAlgorithm)
    {
        throw new NotSupportedException();
    }

    public string CreateSign(string data, ICertificateInfo query, string? signature = null, string? pin = null,
        bool transportSigning = false)
    {
        // GetAwaiter().GetResult() blocks this thread until the session is open; if opening fails,
        // the exception from OpenSession propagates from here.
        using var session = _signer.OpenSession(CancellationToken.None).GetAwaiter().GetResult();

        // KeystoreId is assumed to be set. The keystore made current here is the one the later key
        // selection and signing work on, so this step must come first.
        var keystoreSetResult = session.SetKeystore(query.BifitCertificate.KeystoreType, query.BifitCertificate.KeystoreId!, CancellationToken.None).GetAwaiter().GetResult();
        if (keystoreSetResult.IsFailure)
        {
            throw new BifitSignerException("Не удалось установить текущее хранилище ключей", keystoreSetResult.Error!);
        }

        // The keystore login runs only when a PIN code is configured; a blank value skips it.
        if (!string.IsNullOrWhiteSpace(query.BifitCertificate.KeystorePinCode))
        {
            var loginKeystoreResult = session.LoginKeystore(query.BifitCertificate.KeystorePinCode, CancellationToken.None).GetAwaiter().GetResult();
            if (loginKeystoreResult.IsFailure)
            {
                throw new BifitSignerException("Не удалось установить PIN-код хранилища ключей", loginKeystoreResult.Error!);
            }
        }

        // With a certificate id the key is found through its certificate; otherwise it is found by
        // KeyAlias, which must then be set.
        var keySetResult = query.BifitCertificate.IsCertificate
            ? session.SetKeyByCertificate(query.BifitCertificate.CertificateId!, CancellationToken.None).GetAwaiter().GetResult()
            : session.SetKey(query.BifitCertificate.KeyAlias!, CancellationToken.None).GetAwaiter().GetResult();

        if (keySetResult.IsFailure)
        {
            throw new BifitSignerException("Не удалось установить ключ для использования по сертификату", keySetResult.Error!);
        }

        // The pin argument unlocks the selected key; a null or blank pin skips the key login.
        if (!string.IsNullOrWhiteSpace(pin))
        {
            var loginKeyResult = session.LoginKey(pin, CancellationToken.None).GetAwaiter().GetResult();
            if (loginKeyResult.IsFailure)
            {
                throw new BifitSignerException("Не удалось установить пароль ключа", loginKeyResult.Error!);
            }
        }

        // Session.Sign asks for hex format and has the service compute the digest. The returned
        // signature string is passed back unchanged.
        var signResult = session.Sign(data, CancellationToken.None).GetAwaiter().GetResult();
        if (signResult.IsFailure)
        {
            throw new BifitSignerException("Не удалось создать подпись", signResult.Error!);
        }

        return signResult.Result!;
    }

    public string Decrypt(string data, ICertificateInfo? query = null)
    {
        throw new NotSupportedException();
    }

    public string Encrypt(string data, params ICertificateInfo[] queries)
    {
        throw new NotSupportedException();
    }

    public ICertificateContent FindCertificate(ICertificateInfo query)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// When KeystoreId is given, only that keystore is read. Otherwise every keystore of
    /// KeystoreType is listed and the keys of each are concatenated in the order the service
    /// returns them. Any failure throws, so one unreadable keystore aborts the whole listing.
    /// </summary>
    public List<ICertificateContent> ListAvailableCertificates(ICertificateInfo query)
    {
        var result = new List<ICertificateContent>();

        using var session = _signer.OpenSession(CancellationToken.None).GetAwaiter().GetResult();
        if (!string.IsNullOrWhiteSpace(query.BifitCertificate.KeystoreId))
        {
            return LoadKeysForKeystore(session, query.BifitCertificate.KeystoreType, query.BifitCertificate.KeystoreId);
        }
        
        var keystoresResult = session.ListKeystores(query.BifitCertificate.KeystoreType, CancellationToken.None).GetAwaiter().GetResult();
        if (keystoresResult.IsFailure)
        {
            throw new BifitSignerException($"Не удалось получить список хранилищ ключей типа {query.BifitCertificate.KeystoreType}", keystoresResult.Error!);
        }

        // All keystores share one session; LoadKeysForKeystore switches its current keystore on
        // each pass.
        foreach (var keystore in keystoresResult.Result!)
        {
            result.AddRange(LoadKeysForKeystore(session, query.BifitCertificate.KeystoreType, keystore.Id));
        }

        return result;
    }

    /// <summary>
    /// The keystore is made current before listing because ListKeys takes no keystore argument and
    /// reads the session's current one.
    /// </summary>
    private List<ICertificateContent> LoadKeysForKeystore(Rest.ISession session, int keystoreType, string keystoreId)
    {
        var setKeystoreResult = session.SetKeystore(keystoreType, keystoreId, CancellationToken.None).GetAwaiter()
            .GetResult();
        if (setKeystoreResult.IsFailure)
        {
            throw new BifitSignerException($"Не удалось установить хранилище ключей {keystoreId} в качестве текущего",
                setKeystoreResult.Error!);
        }
        
        var listKeysResult = session.ListKeys(CancellationToken.None).GetAwaiter().GetResult();
        if (listKeysResult.IsFailure)
        {
            throw new BifitSignerException($"Не удалось получить список ключей для хранилища {keystoreId}",
                listKeysResult.Error!);
        }

        // Only key data is available here, so the alias fills both SerialNumber and KeyAlias, and
        // no certificate names or dates are set.
        return listKeysResult.Result!.Select(x => new CertificateContent
        {
            SerialNumber = x.Alias,
            Algorithm = x.Algorithm,
            KeystoreType = keystoreType,
            KeystoreId = keystoreId,
            KeyAlias = x.Alias,
            KeyId = x.KeyId
        }).Cast<ICertificateContent>().ToList();
    }

    public string SignXml(SignXmlArguments signXmlArguments, string pinCode)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Parses the CMS container and compares its embedded content with dataToVerify, ignoring case.
    /// On a match it returns true with the serial numbers of the signers whose certificates could
    /// be parsed.
    /// </summary>
    public (bool isValid, string[] serialNumberSigners) VerifySign(string sign, string dataToVerify)
    {
        using var session = _signer.OpenSession(CancellationToken.None).GetAwaiter().GetResult();
        var parseCmsResult = session.ParseCmsSign(sign, CancellationToken.None).GetAwaiter().GetResult();
        if (parseCmsResult.IsFailure)
        {
            throw new BifitSignerException("Не удалось извлечь данные и сертификат подписанта из CMS контейнера",
                parseCmsResult.Error!);
        }

        // A content mismatch returns false with an empty signer list instead of throwing; only a
        // failed parse throws.
        if (!parseCmsResult.Result!.Content.Equals(dataToVerify, StringComparison.InvariantCultureIgnoreCase))
        {
            return (false, Array.Empty<string>());
        }

        // Signers without an X509 value are skipped, and each remaining certificate is parsed
        // through the same session. Parse failures are dropped, and a null SignerInfos gives an
        // empty array while the result stays true.
        var serialNumbers = parseCmsResult.Result.SignerInfos?
            .Select(x => x.X509)
            .Where(x => !string.IsNullOrWhiteSpace(x))
            .Select(x => session.ParseCertificate(x!, CancellationToken.None).GetAwaiter().GetResult())
            .Where(x => !x.IsFailure)
            .Select(x => x.Result!.SerialNumber)
            .ToArray() ?? Array.Empty<string>();

        return (true, serialNumbers);
    }

    public (bool isValid, string[] serialNumberSigners) VerifyXml(XDocument xml, string xpath = "")
    {
        throw new NotSupportedException();
    }

    private ICertificateContent MapCertificate(int keystoreType, string keystoreId,
        Rest.Models.Results.CertInfo certInfo)
    {
        return new CertificateContent
        {
            ExternalId = certInfo.CertId,
            SerialNumber = certInfo.CertificateProperties.SerialNumber,
            SubjectName = certInfo.CertificateProperties.Subject,
            IssuerName = certInfo.CertificateProperties.Issuer,
            Algorithm = certInfo.CertificateProperties.Algorithm,
            ValidFromDate = ParseCertificateDate(certInfo.CertificateProperties.ValidFrom),
            ValidToDate = ParseCertificateDate(certInfo.CertificateProperties.ValidTo),
            KeystoreType = keystoreType,
            KeystoreId = keystoreId
        };
    }

    /// <summary>
    /// Reads the compact UTC time form: two-digit year, month, day, hours, minutes and seconds
    /// followed by a literal Z. Blank input or any other layout yields null.
    /// </summary>
    private DateTime? ParseCertificateDate(string? source)
    {
        if (string.IsNullOrWhiteSpace(source))
            return null;

        // The trailing Z is only matched as text, so the value is explicitly marked as UTC.
        // Two-digit years are expanded by the invariant culture's calendar.
        if (DateTime.TryParseExact(source, "yyMMddHHmmss'Z'", CultureInfo.InvariantCulture,
                DateTimeStyles.None, out var result))
            return DateTime.SpecifyKind(result, DateTimeKind.Utc);

        return null;
    }
}
