using CYRIBEX.TransitAgent.Security.Infocrypt;
using CYRIBEX.TransitAgent.Security.CryptoPro;
using CYRIBEX.TransitAgent.Security.CYRIBEXCrypto;
using CYRIBEX.TransitAgent.Security.BifitSigner;


namespace CYRIBEX.TransitAgent.Security
{
    /// <summary>
    /// Контейнер методов взаимодействия с ЭЦП
    /// </summary>
    public interface ICertificateInfo
    {
        /// <summary>
        /// Серийный номер сертификата
        /// </summary>
        string SerialNumber { get; }

        /// <inheritdoc cref="Infocrypt.InfocryptAuth"/>
        InfocryptAuth InfocryptAuth { get; }

        /// <inheritdoc cref="CertificateLocation"/>
        CertificateLocation CryptoProCertificateLocation { get; }

        /// <inheritdoc cref="CYRIBEXCrypto.CYRIBEXCryptoAuth"/>
        CYRIBEXCryptoAuth CYRIBEXCryptoAuth { get; }

        /// <inheritdoc cref="BifitSigner.BifitCertificate"/> 
        BifitCertificate BifitCertificate { get; }
        /// <summary>
        /// Reports whether a private key is available, which signing and decryption need.
        /// </summary>
        bool HasPrivateKey { get; }
    }
}
