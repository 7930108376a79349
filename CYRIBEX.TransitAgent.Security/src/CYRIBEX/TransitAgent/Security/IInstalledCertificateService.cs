using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace CYRIBEX.TransitAgent.Security
{
    /// <summary>
    /// Functionality for work with installed certificates
    /// </summary>
    public interface IInstalledCertificateService
    {
        /// <summary>
        /// returns available certificates
        /// </summary>
        /// <returns>Collection of <see cref="X509Certificate2"/></returns>
        ICollection<X509Certificate2> ListAvailableCertificates();

        /// <summary>
        /// returns <see cref="X509Certificate2"/> from installed certificates
        /// </summary>
        /// <param name="serialNumber">Certificate serialNumber</param>
        /// <returns><see cref="X509Certificate2"/></returns>
        X509Certificate2 GetCertificateBySerialNumber(string serialNumber);
    }
}
