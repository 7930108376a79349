/*
 * Keeps client certificates in memory by organisation credentials id, plus one optional default
 * from a PFX file. InitializeFromDbAsync must run before lookups find anything; it opens its own
 * DI scope to get a unit of work, so the storage can outlive scoped services.
 * GetCertificateOrDefault then answers from memory without touching the database.
 */
using System.Collections.Concurrent;
using System.Security.Cryptography.X509Certificates;
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Configuration;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Repositories;
using Microsoft.Extensions.DependencyInjection;
using Serilog;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http.TlsCertificates
{
    /// <summary>
    /// The organisations' client certificates from the database (one that cannot be read is logged and left out), and the
    /// default one from CLIENT_PFX_CERTIFICATE_FILE.
    /// </summary>
    public class TlsCertificateStorage : ITlsCertificateStorage
    {
        private readonly ILogger _log = Log.ForContext<TlsCertificateStorage>();
        private readonly IConfigBase _config;
        private readonly IServiceScopeFactory _scopeFactory;
        private readonly ConcurrentDictionary<long, ClientTlsCertificate> _certificates = new();
        private ClientTlsCertificate? _default;

        public TlsCertificateStorage(IConfigBase config, IServiceScopeFactory scopeFactory)
        {
            _config = config ?? throw new ArgumentNullException(nameof(config));
            _scopeFactory = scopeFactory ?? throw new ArgumentNullException(nameof(scopeFactory));
        }

        public async Task InitializeFromDbAsync(CancellationToken cancellationToken = default)
        {
            using var scope = _scopeFactory.CreateScope();
            var unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();
            // Only rows that have a certificate are read, and they are read untracked because they
            // are never saved.
            var credentials = await unitOfWork.OrganizationCredentialsRepository.GetEntitiesAsync(
                predicate: c => c.Certificate != null, asNoTracking: true, cancellationToken: cancellationToken);

            // Clearing first makes a re-run replace the whole set, so credentials whose
            // certificate was removed stop being found.
            _certificates.Clear();
            foreach (var c in credentials)
            {
                try
                {
                    // A certificate that fails to load, for example because of a wrong password,
                    // is only logged, so lookups for that id fall back to the default.
                    _certificates[c.Id] = new ClientTlsCertificate
                    {
                        CredId = c.Id,
                        Certificate = X509CertificateLoader.LoadPkcs12(c.Certificate!, c.CertificatePassword),
                        Type = c.CertificateType
                    };
                }
                catch (Exception e)
                {
                    _log.Error(e, "The certificate of organisation #{Id} ({ClientId}) cannot be loaded: {Message}", c.Id, c.ClientId, e.Message);
                }
            }

            var file = _config[ConfigKeys.CLIENT_PFX_CERTIFICATE_FILE];
            // A blank file setting leaves no default; a file that fails to load is not caught and
            // fails the whole call after the organisation certificates are already stored.
            _default = string.IsNullOrWhiteSpace(file)
                ? null
                : new ClientTlsCertificate
                {
                    Certificate = X509CertificateLoader.LoadPkcs12FromFile(file, _config[ConfigKeys.CLIENT_PFX_CERTIFICATE_PASSWORD])
                };
        }

        /// <summary>
        /// An unknown or unloaded id returns the default, or null when there is none.
        /// </summary>
        public ClientTlsCertificate? GetCertificateOrDefault(long credId)
            => _certificates.TryGetValue(credId, out var certificate) ? certificate : _default;
    }
}
