/*
 * Creates a Channel for a route, passing on the scope factory, configuration service and config it
 * got from DI. Channel's constructor starts its polling loop, so each Create call starts a new
 * background loop, which keeps running until that channel is disposed.
 */
using Microsoft.Extensions.DependencyInjection;
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Interfaces.Configuration;
using CYRIBEX.TransitAgent.Gateway.Database.Entities;

namespace CYRIBEX.TransitAgent.Gateway.Services.Channels;

public class ChannelFactory : IChannelFactory
{
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly IConfigurationService _configurationService;
    private readonly IConfigBase _config;

    public ChannelFactory(IServiceScopeFactory serviceScopeFactory, IConfigurationService configurationService, IConfigBase config)
    {
        _serviceScopeFactory = serviceScopeFactory;
        _configurationService = configurationService;
        _config = config;
    }

    /// <inheritdoc/>
    public IChannel Create(RouteEntity route)
    {
        return new Channel(route, _serviceScopeFactory, _configurationService, _config);
    }
}
