/*
 * Plugs the GardeRen adapter into the shared adapter host. CreateArgs gives the host the adapter's
 * id, names, logger name, unit-of-work factory, service registrations and gRPC mapping, and
 * ConfigureServices fills the container. Within one scope every strategy, processor and service
 * shares a single UnitOfWork. The hosted MessageImportService and StatusRequestService run for the
 * host's whole life.
 */
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Database;
using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Adapter.Interfaces;
using CYRIBEX.TransitAgent.Adapter.Services;
using CYRIBEX.TransitAgent.Adapter.Services.Configuration;
using CYRIBEX.TransitAgent.Adapter.Services.Requests.Strategies;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Authorization;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Grpc;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http.Client;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http.TlsCertificates;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message.Services;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message.Status;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message.Status.Processors;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message.Strategies;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message.Strategies.Documents;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Requests.Strategies;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Status;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using IHttpClientFactory = CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http.Client.IHttpClientFactory;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware
{
    /// <summary>
    /// The GardeRen adapter on the adapter base: its database, bank client, document and request strategies, the
    /// message dispatcher and the status poller.
    /// </summary>
    public class AdapterFactory : IAdapterFactory
    {
        /// <summary>
        /// The id is a value of the shared AdapterId enum; its int value is also passed to
        /// ConfigurationServiceBase below.
        /// </summary>
        public AdapterId AdapterId => AdapterId.Brasatro;

        public ApplicationServiceArgs CreateArgs()
        {
            // One delegate serves both the configuration service and the host, so both open a
            // UnitOfWork over DataContext using the connection string the settings hold when the
            // delegate is called.
            Func<IConfigBase, IConfigUnitOfWork> unitOfWorkFactory = c => new UnitOfWork(new DataContext(c.GetConnectionString()));
            // The Russian and English titles are passed side by side. ConfigureServices is passed
            // as a method group for the host to call with its IServiceCollection and settings.
            return new ApplicationServiceArgs
            {
                ConfigurationService = new ConfigurationServiceBase((int)AdapterId, "ГардеРен", "GardeRen",
                    configUnitOfWorkFactory: unitOfWorkFactory),
                LoggerName = "garderen",
                ConfigUnitOfWorkFactory = unitOfWorkFactory,
                ConfigureServices = ConfigureServices,
                MapGrpcServices = e => e.MapGrpcService<AdapterMessageGrpcService>()
            };
        }

        public static void ConfigureServices(IServiceCollection services, IConfigBase config)
        {
            // The concrete UnitOfWork is the one scoped registration; the captured config is read
            // each time a scope creates it.
            services.AddScoped(_ => new UnitOfWork(new DataContext(config.GetConnectionString())));
            // IUnitOfWork and ICommandsUnitOfWork both resolve to that same scoped instance, so
            // code using either interface shares one DataContext and one SaveChanges within a
            // scope.
            services.AddScoped<IUnitOfWork>(sp => sp.GetRequiredService<UnitOfWork>());
            services.AddScoped<ICommandsUnitOfWork>(sp => sp.GetRequiredService<UnitOfWork>());

            // The certificate storage is a singleton, shared by every scope.
            services.AddSingleton<ITlsCertificateStorage, TlsCertificateStorage>();
            // IHttpClientFactory here is the adapter's own interface, aliased in the usings, not
            // the framework interface of the same name.
            services.AddScoped<IHttpClientFactory, HttpClientFactory>();
            services.AddScoped<IApiClient, ApiClient>();
            services.AddScoped<IStatusService, StatusService>();
            services.AddScoped<ISignService, SignService>();
            services.AddScoped<IAuthorizationService, AuthorizationService>();

            // Several classes implement each of these interfaces. Asking for
            // IEnumerable<IMessageImportStrategy> yields all nine in registration order, while
            // resolving a single instance gives only the last one registered.
            services.AddScoped<IMessageImportStrategy, OutgoingBankLetterImportStrategy>();
            services.AddScoped<IMessageImportStrategy, PaymentImportStrategy>();
            services.AddScoped<IMessageImportStrategy, PaymentRegistryImportStrategy>();
            services.AddScoped<IMessageImportStrategy, PayrollImportStrategy>();
            services.AddScoped<IMessageImportStrategy, PayrollPaymentStrategy>();
            services.AddScoped<IMessageImportStrategy, RstsPaymentImportStrategy>();
            services.AddScoped<IMessageImportStrategy, SpdImportStrategy>();
            services.AddScoped<IMessageImportStrategy, SpdCorrectionImportStrategy>();
            services.AddScoped<IMessageImportStrategy, SvoImportStrategy>();

            // The four status processors are registered the same way, as a list.
            services.AddScoped<IStatusRequestProcessor, SpdStatusRequestProcessor>();
            services.AddScoped<IStatusRequestProcessor, SpdCorrectionStatusRequestProcessor>();
            services.AddScoped<IStatusRequestProcessor, CurrencyContractAmendentStatusRequestProcessor>();
            services.AddScoped<IStatusRequestProcessor, CurrencyContractCloseStatusRequestProcessor>();

            // The request strategies are registered the same way; the generic ones are closed over
            // this adapter's UnitOfWork and OrganizationCredentialsEntity.
            services.AddScoped<IRequestProcessStrategy, MessageStatusRequestProcessStrategy>();
            services.AddScoped<IRequestProcessStrategy, AuthTokenRequestProcessStrategy>();
            services.AddScoped<IRequestProcessStrategy, OrganizationCredentialsCreateRequestProcessStrategy>();
            services.AddScoped<IRequestProcessStrategy, OrganizationCredentialsUpdateRequestProcessStrategy>();
            services.AddScoped<IRequestProcessStrategy, OrganizationCredentialsGetRequestProcessStrategy>();
            services.AddScoped<IRequestProcessStrategy, OrganizationCredentialsListRequestProcessStrategy>();
            services.AddScoped<IRequestProcessStrategy, OrganizationCredentialsDeleteRequestProcessStrategy<UnitOfWork, OrganizationCredentialsEntity>>();
            services.AddScoped<IRequestProcessStrategy, StatusRequestPeriodsGetRequestProcessStrategy<UnitOfWork>>();
            services.AddScoped<IRequestProcessStrategy, StatusRequestPeriodsUpdateRequestProcessStrategy<UnitOfWork>>();

            services.AddHostedService<MessageImportService>();
            services.AddHostedService<StatusRequestService>();
        }
    }
}
