using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Database;
using CYRIBEX.TransitAgent.Adapter.Interfaces.Configuration;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;

namespace CYRIBEX.TransitAgent.Adapter.Services;

/// <summary>
/// What an adapter hands the host (App): its settings service, its database and its own registrations.
/// </summary>
public class ApplicationServiceArgs
{
    /// <summary>
    /// The adapter's settings service; its EncryptedKeys are needed before the settings are read.
    /// </summary>
    public required IConfigurationService ConfigurationService { get; init; }

    /// <summary>
    /// Name written in front of each log line.
    /// </summary>
    public string? LoggerName { get; init; }

    /// <summary>
    /// Opens the settings unit of work on the database of DB_CONNECTION_STRING; without it the adapter runs without a
    /// database.
    /// </summary>
    public Func<IConfigBase, IConfigUnitOfWork>? ConfigUnitOfWorkFactory { get; init; }

    /// <summary>
    /// The adapter's registrations (units of work, strategies, clients, hosted services); called only outside
    /// configuration mode.
    /// </summary>
    public Action<IServiceCollection, IConfigBase>? ConfigureServices { get; init; }

    /// <summary>
    /// Maps the adapter's own gRPC services, such as its AdapterMessageGrpcServiceBase subclass; called only outside
    /// configuration mode.
    /// </summary>
    public Action<IEndpointRouteBuilder>? MapGrpcServices { get; init; }
}
