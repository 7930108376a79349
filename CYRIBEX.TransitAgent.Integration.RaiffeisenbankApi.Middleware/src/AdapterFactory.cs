/*
 * Wires this adapter into the shared host. CreateArgs gives the host its identity, logger name,
 * configuration store and gRPC endpoint, and ConfigureServices registers what lives per scope and
 * for the whole run. One DataContext-backed UnitOfWork per scope sits behind both repository
 * interfaces. Strategies are registered as several implementations of one interface, and
 * MessageImportService runs as the background worker.
 */
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Database;
using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Adapter.Interfaces;
using CYRIBEX.TransitAgent.Adapter.Services;
using CYRIBEX.TransitAgent.Adapter.Services.Configuration;
using CYRIBEX.TransitAgent.Adapter.Services.Requests.Strategies;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Blocker;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Grpc;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http.Client;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Message;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Message.Strategies;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Requests.Strategies;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Status.Processors.CurrencyPayment;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Status.Processors.RegularPayment;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Status.RequestStrategies.CurrencyPayment;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Status.RequestStrategies.RegularPayment;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware;

/// <summary>
/// The Raiffeisen adapter on the adapter base: its database, bank client, statement and payment import, status strategies,
/// the gateway's requests and the message dispatcher.
/// </summary>
public class AdapterFactory : IAdapterFactory
{
    /// <summary>
    /// Its integer value also serves as the configuration service's adapter id.
    /// </summary>
    public AdapterId AdapterId => AdapterId.Raiffeisenbank;

    public ApplicationServiceArgs CreateArgs()
    {
        // Each call opens a new unit of work on a fresh DataContext. The same factory feeds both
        // the configuration service and the host.
        Func<IConfigBase, IConfigUnitOfWork> unitOfWorkFactory = c => new UnitOfWork(new DataContext(c.GetConnectionString()));
        return new ApplicationServiceArgs
        {
            ConfigurationService = new ConfigurationServiceBase((int)AdapterId, "Райффайзенбанк", "Raiffeisenbank",
                configUnitOfWorkFactory: unitOfWorkFactory),
            LoggerName = "raiffeisen",
            ConfigUnitOfWorkFactory = unitOfWorkFactory,
            ConfigureServices = ConfigureServices,
            MapGrpcServices = e => e.MapGrpcService<AdapterMessageGrpcService>()
        };
    }

    public static void ConfigureServices(IServiceCollection services, IConfigBase config)
    {
        // One UnitOfWork per scope. The two interface registrations below return that same
        // instance, so work done through either is saved together.
        services.AddScoped(_ => new UnitOfWork(new DataContext(config.GetConnectionString())));
        services.AddScoped<IUnitOfWork>(sp => sp.GetRequiredService<UnitOfWork>());
        services.AddScoped<ICommandsUnitOfWork>(sp => sp.GetRequiredService<UnitOfWork>());

        // A singleton cannot hold a scoped unit of work, so it gets a factory that creates a fresh
        // one on each call.
        services.AddSingleton(new BlockingUserCollection(() => new UnitOfWork(new DataContext(config.GetConnectionString()))));
        services.AddSingleton<HttpClientFactory>();
        // The HTTP clients are scoped, so each scope gets its own instances alongside its own unit
        // of work.
        services.AddScoped<IHttpClient, BaseHttpClient>();
        services.AddScoped<IApiClient, ApiClient>();

        services.AddScoped<IRegularPaymentDocumentStatusProcessor, RegularPaymentDocumentStatusProcessor>();
        services.AddScoped<ICurrencyPaymentDocumentStatusProcessor, CurrencyPaymentDocumentStatusProcessor>();
        // With several implementations under one interface, resolving IEnumerable of it yields all
        // of them in registration order; resolving it singly yields the last one.
        services.AddScoped<IStatusRequestStrategy, FullStatusRequestStrategy>();
        services.AddScoped<IStatusRequestStrategy, CurrencyStatusRequestStrategy>();
        services.AddScoped<IMessageImportStrategy, StatementRequestImportStrategy>();
        services.AddScoped<IMessageImportStrategy, PaymentRequestImportStrategy>();
        services.AddScoped<IMessageImportStrategy, CurrencyPaymentRequestImportStrategy>();

        // Handlers for the gateway's requests. The generic shared strategies are closed over the
        // concrete UnitOfWork rather than IUnitOfWork.
        services.AddScoped<IRequestProcessStrategy, MessageStatusRequestProcessStrategy>();
        services.AddScoped<IRequestProcessStrategy, AuthCodeUrlRequestProcessStrategy>();
        services.AddScoped<IRequestProcessStrategy, AuthCodeRequestProcessStrategy>();
        services.AddScoped<IRequestProcessStrategy, OrganizationCredentialsCreateRequestProcessStrategy>();
        services.AddScoped<IRequestProcessStrategy, OrganizationCredentialsUpdateRequestProcessStrategy>();
        services.AddScoped<IRequestProcessStrategy, OrganizationCredentialsGetRequestProcessStrategy>();
        services.AddScoped<IRequestProcessStrategy, OrganizationCredentialsListRequestProcessStrategy>();
        services.AddScoped<IRequestProcessStrategy, OrganizationCredentialsDeleteRequestProcessStrategy<UnitOfWork, OrganizationCredentialsEntity>>();
        services.AddScoped<IRequestProcessStrategy, StatusRequestPeriodsGetRequestProcessStrategy<UnitOfWork>>();
        services.AddScoped<IRequestProcessStrategy, StatusRequestPeriodsUpdateRequestProcessStrategy<UnitOfWork>>();

        // Started and stopped together with the host.
        services.AddHostedService<MessageImportService>();
    }
}
