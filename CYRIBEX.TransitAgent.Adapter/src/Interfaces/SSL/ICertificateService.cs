/*
 * Supplies the local X.509 certificate and the lists of allowed client and server certificates.
 */
using System.Security.Cryptography.X509Certificates;

namespace CYRIBEX.TransitAgent.Adapter.Interfaces.SSL
{
    public interface ICertificateService
    {
        X509Certificate2 Certificate { get; }
        string[] AllowedClientCertificates { get; }
        string[] AllowedServerCertificates { get; }
    }
}
