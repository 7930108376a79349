using Newtonsoft.Json;


namespace CYRIBEX.TransitAgent.Security.CryptoPro
{
    /// <summary>
    /// Класс, содержащий описание расположения хранилища сертификата 
    /// </summary>
    public sealed class CertificateLocation
    {
        /// <summary>
        /// Расположение хранилища сертификата – пользователь или машина
        /// </summary>
        public System.Security.Cryptography.X509Certificates.StoreLocation Location { get; set; }

        /// <summary>
        /// Имя используемого хранилища сертификатов
        /// </summary>
        public System.Security.Cryptography.X509Certificates.StoreName Store { get; set; }
    }
}
