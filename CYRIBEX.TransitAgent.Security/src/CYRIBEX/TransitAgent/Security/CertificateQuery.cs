using CYRIBEX.TransitAgent.Security.BifitSigner;
using CYRIBEX.TransitAgent.Security.CryptoPro;
using CYRIBEX.TransitAgent.Security.Infocrypt;
using CYRIBEX.TransitAgent.Security.CYRIBEXCrypto;

namespace CYRIBEX.TransitAgent.Security;

/// <summary>
/// Запрос на извлечение информации о сертификате из системы
/// </summary>
internal sealed class CertificateQuery : ICertificateInfo
{
    /// <summary>
    /// Серийный номер сертификата формата [HexValue] загловные, строчный HEX-0-F
    ///  Аналог параметра SignatureId элемента секции Signatures
    /// </summary>
    public string? SerialNumber { get; set; }

    /// <summary>
    /// Настройки сертификата Infocrypt 
    /// </summary>
    public InfocryptAuth? InfocryptAuth { get; set; }

    /// <summary>
    /// Настройки сертификата CryptoPro
    /// </summary>
    public CertificateLocation? CryptoProCertificateLocation { get; set; }

    /// <summary>
    /// Настройки сертификата CYRIBEXCrypto
    /// </summary>
    public CYRIBEXCryptoAuth? CYRIBEXCryptoAuth { get; set; }

    /// <summary>
    /// Настройки сертификата Bifit
    /// </summary>
    public BifitCertificate? BifitCertificate { get; set; }

    /// <summary>
    /// Выбирать только сертификаты, имеющих закрытый ключ
    /// </summary>
    public bool HasPrivateKey { get; set; }
}
