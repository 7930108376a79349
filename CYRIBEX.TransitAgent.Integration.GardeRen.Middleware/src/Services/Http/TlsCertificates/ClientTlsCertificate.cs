using System.Security.Cryptography.X509Certificates;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http.TlsCertificates
{
    /// <summary>
    /// A mutual-TLS client certificate; CredId is null for the default one from the settings.
    /// </summary>
    public class ClientTlsCertificate
    {
        public long? CredId { get; init; }

        public X509Certificate2 Certificate { get; init; } = default!;

        public BrasaTroCertificateType Type { get; init; } = BrasaTroCertificateType.RSA;
    }
}
