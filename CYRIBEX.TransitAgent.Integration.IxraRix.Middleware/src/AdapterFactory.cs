/*
 * Wires this adapter into the shared adapter host. CreateArgs gives the host a configuration
 * service, a logger name, a factory for config units of work, the ConfigureServices callback and
 * the gRPC mapping. ConfigureServices registers storage per scope and the blocked-user list,
 * scheduler and HTTP client factory as process-wide singletons. It also registers the import and
 * request strategies and two hosted services, one that imports messages and one that handles
 * status requests.
 */
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Database;
using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Adapter.Interfaces;
using CYRIBEX.TransitAgent.Adapter.Services;
using CYRIBEX.TransitAgent.Adapter.Services.Configuration;
using CYRIBEX.TransitAgent.Adapter.Services.Requests.Strategies;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Authorization;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Blocker;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Grpc;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http.Client.Factories;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Message;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Message.Strategies;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Message.Strategies.Documents;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Requests.Strategies;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Scheduler;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Status;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using IHttpClientFactory = CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http.Client.Factories.Interface.IHttpClientFactory;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware;

/// <summary>
/// The IxraRix adapter on the adapter base: its database, bank client, sign-in, document strategies, the message
/// dispatcher and the status poller.
/// </summary>
public class AdapterFactory : IAdapterFactory
{
    /// <summary>
    /// CreateArgs casts this value to int for the configuration service.
    /// </summary>
    public AdapterId AdapterId => AdapterId.Ralmebex;

    public ApplicationServiceArgs CreateArgs()
    {
        // Each call opens a new DataContext on the config's connection string, so the
        // configuration service and the host get a separate context for every unit of work they
        // create.
        Func<IConfigBase, IConfigUnitOfWork> unitOfWorkFactory = c => new UnitOfWork(new DataContext(c.GetConnectionString()));
        return new ApplicationServiceArgs
        {
            ConfigurationService = new ConfigurationServiceBase((int)AdapterId, "ИксраРикс", "IxraRix",
                configUnitOfWorkFactory: unitOfWorkFactory),
            LoggerName = "ixrarix",
            ConfigUnitOfWorkFactory = unitOfWorkFactory,
            ConfigureServices = ConfigureServices,
            MapGrpcServices = e => e.MapGrpcService<AdapterMessageGrpcService>()
        };
    }

    /// <summary>
    /// Static so it can be passed as a delegate; the connection string is read from config each
    /// time a scope needs its UnitOfWork.
    /// </summary>
    public static void ConfigureServices(IServiceCollection services, IConfigBase config)
    {
        services.AddScoped(_ => new UnitOfWork(new DataContext(config.GetConnectionString())));
        // These resolve the scoped UnitOfWork above instead of creating new ones, so both
        // interfaces share one DataContext and its tracked changes within a scope.
        services.AddScoped<IUnitOfWork>(sp => sp.GetRequiredService<UnitOfWork>());
        services.AddScoped<ICommandsUnitOfWork>(sp => sp.GetRequiredService<UnitOfWork>());

        // Singletons are shared by all scopes for the whole process, so they must not keep a
        // scoped UnitOfWork.
        services.AddSingleton<BlockingUserCollection>();
        services.AddSingleton<ISchedulerService, SchedulerService>();
        // This is the adapter's own IHttpClientFactory, selected by the using alias, not the
        // framework interface of that name.
        services.AddSingleton<IHttpClientFactory, HttpClientFactory>();
        services.AddScoped<IApiClient, ApiClient>();
        services.AddScoped<IStatusService, StatusService>();
        services.AddScoped<IAuthorizationService, AuthorizationService>();

        // Consumers of IEnumerable<IMessageImportStrategy> receive all six in this order;
        // resolving the single interface yields only the last one registered.
        services.AddScoped<IMessageImportStrategy, PaymentRequestImportStrategy>();
        services.AddScoped<IMessageImportStrategy, RevokeRequestImportStrategy>();
        services.AddScoped<IMessageImportStrategy, BankLetterRequestImportStrategy>();
        services.AddScoped<IMessageImportStrategy, FromBankLetterRequestImportStrategy>();
        services.AddScoped<IMessageImportStrategy, StatementRequestImportStrategy>();
        services.AddScoped<IMessageImportStrategy, AccountInfosImportStrategy>();

        services.AddScoped<IRequestProcessStrategy, PrimaryTokenRequestProcessStrategy>();
        services.AddScoped<IRequestProcessStrategy, PrimaryTokenSignatureRequestProcessStrategy>();
        services.AddScoped<IRequestProcessStrategy, OrganizationCredentialsCreateRequestProcessStrategy>();
        services.AddScoped<IRequestProcessStrategy, OrganizationCredentialsUpdateRequestProcessStrategy>();
        services.AddScoped<IRequestProcessStrategy, OrganizationCredentialsGetRequestProcessStrategy>();
        services.AddScoped<IRequestProcessStrategy, OrganizationCredentialsListRequestProcessStrategy>();
        // Shared base strategies are closed over this adapter's IUnitOfWork, and here also its
        // credentials entity, so they work on its tables.
        services.AddScoped<IRequestProcessStrategy, OrganizationCredentialsDeleteRequestProcessStrategy<IUnitOfWork, OrganizationCredentialsEntity>>();
        services.AddScoped<IRequestProcessStrategy, StatusRequestPeriodsGetRequestProcessStrategy<IUnitOfWork>>();
        services.AddScoped<IRequestProcessStrategy, StatusRequestPeriodsUpdateRequestProcessStrategy<IUnitOfWork>>();

        // Hosted services are created once and started with the host, so any scoped service they
        // use must come from a scope of their own.
        services.AddHostedService<MessageImportService>();
        services.AddHostedService<StatusRequestService>();
    }
}
