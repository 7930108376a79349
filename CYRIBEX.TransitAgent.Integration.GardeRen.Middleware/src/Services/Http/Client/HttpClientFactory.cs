/*
 * Hands out API clients: plain ones share a single cached HttpClient, and secured ones get a
 * cached HttpClient for each client certificate, chosen by the organisation credentials id.
 * Certificates come from the TLS certificate storage, which falls back to its default certificate,
 * and the certificate type picks the secured base URL.
 */
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Services.Http;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Configuration;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http.TlsCertificates;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http.Client
{
    /// <summary>
    /// Plain calls go to CLIENT_SERVICE_URL on a shared client; secured calls to SECURED_CLIENT_SERVICE_URL (or its
    /// GOST variant) on a client that presents the organisation's certificate.
    /// </summary>
    public class HttpClientFactory : HttpClientFactoryBase, IHttpClientFactory
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ITlsCertificateStorage _certificateStorage;

        public HttpClientFactory(IConfigBase config, IUnitOfWork unitOfWork, ITlsCertificateStorage certificateStorage) : base(config)
        {
            _unitOfWork = unitOfWork ?? throw new ArgumentNullException(nameof(unitOfWork));
            _certificateStorage = certificateStorage ?? throw new ArgumentNullException(nameof(certificateStorage));
        }

        public IHttpClient Create(long credId, bool secured = false)
        {
            if (!secured)
            {
                // credId is ignored here; every plain caller shares the client stored under
                // DefaultClientKey.
                return new BaseHttpClient(_unitOfWork, GetOrCreateHttpClient(DefaultClientKey, CreateDefaultHttpClient),
                    Config[DefaultConfigKeys.CLIENT_SERVICE_URL]);
            }

            // Throws only when neither the organisation's certificate nor a default one is loaded.
            var certificate = _certificateStorage.GetCertificateOrDefault(credId)
                ?? throw new InvalidOperationException($"No client certificate for organization credentials #{credId}");
            // Clients are cached by thumbprint, so credentials that use the same certificate reuse
            // one handler.
            var httpClient = GetOrCreateHttpClient(certificate.Certificate.Thumbprint,
                () => CreateHttpClient(CreateTlsHandler(certificate.Certificate)));
            // A default certificate is built without a Type, so the check here sees the enum's
            // default value.
            var baseUrl = certificate.Type == BrasaTroCertificateType.GOST
                ? Config[ConfigKeys.SECURED_CLIENT_SERVICE_URL_GOST]
                : Config[ConfigKeys.SECURED_CLIENT_SERVICE_URL];

            return new BaseHttpClient(_unitOfWork, httpClient, baseUrl);
        }
    }
}
