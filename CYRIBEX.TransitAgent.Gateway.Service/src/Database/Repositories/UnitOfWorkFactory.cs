using CYRIBEX.TransitAgent.Adapter.Configuration;

namespace CYRIBEX.TransitAgent.Gateway.Database.Repositories;

/// <inheritdoc cref="IUnitOfWorkFactory"/>
public class UnitOfWorkFactory : IUnitOfWorkFactory
{
    private readonly IConfigBase _config;

    public UnitOfWorkFactory(IConfigBase config)
    {
        _config = config ?? throw new ArgumentNullException(nameof(config));
    }

    /// <summary>
    /// The connection string is read on every call, so a new one takes effect at once.
    /// </summary>
    public IUnitOfWork Create() => new UnitOfWork(_config.GetConnectionString());
}
