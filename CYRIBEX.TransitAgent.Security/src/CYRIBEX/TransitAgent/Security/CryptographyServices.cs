using CYRIBEX.TransitAgent.Security.CryptoPro;
using CYRIBEX.TransitAgent.Security.Infocrypt;
using CYRIBEX.TransitAgent.Security.CYRIBEXCrypto;

namespace CYRIBEX.TransitAgent.Security;

/// <summary>
/// Реализация сервисов работы с сертификатами и ключами ЭП
/// </summary>
public static class CryptographyServices
{
    /// <summary>
    /// Each service is created on first access, once and thread-safely, and then shared. If a
    /// constructor throws, Lazy keeps the exception and rethrows it on later accesses.
    /// </summary>
    private static readonly Lazy<ICryptographyService> CryptoProService =
        new(() => new CryptoProServiceWindows());

    private static readonly Lazy<ICryptographyService> InfocryptService =
        new(() => new CYRIBEX.TransitAgent.Security.Infocrypt.InfocryptService());

    private static readonly Lazy<ICryptographyService> CyribexCryptoService =
        new(() => new CYRIBEXCryptoService());

    /// <summary>
    /// Сервис CryptoPro
    /// </summary>
    public static ICryptographyService CryptoPro => CryptoProService.Value;

    /// <summary>
    /// Сервис Инфокрипт
    /// </summary>
    public static ICryptographyService Infocrypt => InfocryptService.Value;

    /// <summary>
    /// Сервис CYRIBEXCrypto
    /// </summary>
    public static ICryptographyService CyribexCrypto => CyribexCryptoService.Value;
}
