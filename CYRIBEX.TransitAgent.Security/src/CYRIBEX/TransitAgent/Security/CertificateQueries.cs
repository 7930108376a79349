/*
 * Builds certificate lookup queries for four providers: Infocrypt, CryptoPro, Bifit and
 * CYRIBEXCrypto. Each method returns a new CertificateQuery typed as ICertificateInfo and fills
 * exactly one provider settings block, leaving the other three null, so every query carries
 * settings for a single provider. The list methods leave SerialNumber null. The CryptoPro and
 * Infocrypt get methods set SerialNumber. The Bifit get method instead records a certificate id
 * and a key alias inside its settings block.
 */
using System.Security.Cryptography.X509Certificates;
using CYRIBEX.TransitAgent.Security.BifitSigner;
using CYRIBEX.TransitAgent.Security.CryptoPro;
using CYRIBEX.TransitAgent.Security.Infocrypt;
using CYRIBEX.TransitAgent.Security.CYRIBEXCrypto;

namespace CYRIBEX.TransitAgent.Security;

/// <summary>
/// Построители запросов на извлечение информации о сертификатах
/// </summary>
public static class CertificateQueries
{
    /// <summary>
    /// Список сертификатов Infocrypt
    /// </summary>
    public static ICertificateInfo ListInfocryptCertificates(int userId, string password)
    {
        // Only the credentials are set; SerialNumber stays null and HasPrivateKey stays false.
        return new CertificateQuery
        {
            InfocryptAuth = new InfocryptAuth { UserId = userId, Password = password }
        };
    }

    /// <summary>
    /// Сертификат Infocrypt по серийному номеру
    /// </summary>
    public static ICertificateInfo GetInfocryptCertificate(int userId, string password, string serialNumber)
    {
        // Same credentials block as the list variant, plus the serial number passed in unchanged.
        return new CertificateQuery
        {
            InfocryptAuth = new InfocryptAuth { UserId = userId, Password = password },
            SerialNumber = serialNumber
        };
    }

    /// <summary>
    /// Список сертификатов CryptoPro
    /// </summary>
    public static ICertificateInfo ListCryptoProCertificates(StoreLocation location, StoreName store, bool hasPrivateKey)
    {
        // Only this builder sets HasPrivateKey; every other method here leaves it false.
        return new CertificateQuery
        {
            CryptoProCertificateLocation = new CertificateLocation { Location = location, Store = store },
            HasPrivateKey = hasPrivateKey
        };
    }

    /// <summary>
    /// Сертификат CryptoPro по серийному номеру
    /// </summary>
    public static ICertificateInfo GetCryptoProCertificate(StoreLocation location, StoreName store, string serialNumber)
    {
        // HasPrivateKey stays false here, unlike in the list variant, even for the same location
        // and store.
        return new CertificateQuery
        {
            CryptoProCertificateLocation = new CertificateLocation { Location = location, Store = store },
            SerialNumber = serialNumber
        };
    }

    /// <summary>
    /// Список сертификатов Bifit
    /// </summary>
    public static ICertificateInfo ListBifitCertificates(int keystoreType, string keystoreId, string keystorePinCode)
    {
        // Only the keystore type, id and PIN are set; CertificateId and KeyAlias are not assigned.
        return new CertificateQuery
        {
            BifitCertificate = new BifitCertificate
            {
                KeystoreType = keystoreType,
                KeystoreId = keystoreId,
                KeystorePinCode = keystorePinCode
            }
        };
    }

    /// <summary>
    /// Ключ Bifit для подписи: по идентификатору сертификата или по псевдониму ключа
    /// </summary>
    public static ICertificateInfo GetBifitCertificate(int keystoreType, string keystoreId, string keystorePinCode,
        string? certificateId, string? keyAlias = null)
    {
        // certificateId and keyAlias are copied as given, so either, both or neither may be null;
        // SerialNumber stays null for Bifit queries.
        return new CertificateQuery
        {
            BifitCertificate = new BifitCertificate
            {
                KeystoreType = keystoreType,
                KeystoreId = keystoreId,
                KeystorePinCode = keystorePinCode,
                CertificateId = certificateId,
                KeyAlias = keyAlias
            }
        };
    }

    /// <summary>
    /// Сертификат CYRIBEXCrypto профиля
    /// </summary>
    public static ICertificateInfo GetCyribexCryptoCertificate(string profile, CryptographyType cryptographyType)
    {
        // No serial number is set; only the profile and cryptography type are recorded.
        return new CertificateQuery
        {
            CYRIBEXCryptoAuth = new CYRIBEXCryptoAuth { CyribexCryptoProfile = profile, CryptographyType = cryptographyType }
        };
    }
}
