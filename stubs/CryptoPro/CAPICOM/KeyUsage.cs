// Stand-in for the CAPICOM KeyUsage COM class: the key usage extension of a certificate.
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace CAPICOM
{
    public sealed class KeyUsage
    {
        private readonly X509KeyUsageExtension? _extension;

        internal KeyUsage(X509Certificate2 certificate)
            => _extension = certificate.Extensions.OfType<X509KeyUsageExtension>().FirstOrDefault();

        /// <summary>
        /// False when the certificate has no key usage extension.
        /// </summary>
        public bool IsDigitalSignatureEnabled
            => _extension != null && _extension.KeyUsages.HasFlag(X509KeyUsageFlags.DigitalSignature);
    }
}
