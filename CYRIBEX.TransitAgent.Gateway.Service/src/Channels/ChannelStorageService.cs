/*
 * Keeps the in-memory map from adapter id to running channel and, when a database connection
 * string is set, the matching route rows. AddOrUpdateAsync first stages the route change in a unit
 * of work, then swaps the channel, then saves. InitializeChannelsFromDbAsync fills the map from
 * stored routes at startup. Every read and change of the map happens under one lock, and channels
 * that AddOrUpdate replaces, or that Remove drops, are disposed to stop their loops.
 */
using CYRIBEX.TransitAgent.Gateway.Database.Entities;
using ILogger = Serilog.ILogger;
using Log = Serilog.Log;
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Gateway.Database.Repositories;
using System.Linq.Expressions;

namespace CYRIBEX.TransitAgent.Gateway.Services.Channels;

/// <inheritdoc cref="IChannelStorageService"/>
public class ChannelStorageService : IChannelStorageService
{
    private readonly IUnitOfWorkFactory _unitOfWorkFactory;
    private readonly IConfigBase _config;
    private readonly IChannelFactory _channelFactory;

    private readonly ILogger _log = Log.ForContext<ChannelStorageService>();
    /// <summary>
    /// One channel per adapter, keyed by AdapterId.
    /// </summary>
    private readonly Dictionary<int, IChannel> _channels = new();
    private readonly object _lock = new();

    public ChannelStorageService(IUnitOfWorkFactory unitOfWorkFactory, IConfigBase config, IChannelFactory channelFactory)
    {
        _unitOfWorkFactory = unitOfWorkFactory ?? throw new ArgumentNullException(nameof(unitOfWorkFactory));
        _config = config ?? throw new ArgumentNullException(nameof(config));
        _channelFactory = channelFactory ?? throw new ArgumentNullException(nameof(channelFactory));
    }

    /// <inheritdoc/>
    public async Task AddOrUpdateAsync(RouteEntity route, CancellationToken cancellationToken = default)
    {
        // Without a connection string, the route lives only in memory and is not persisted.
        if (string.IsNullOrWhiteSpace(_config["DB_CONNECTION_STRING"])) // без базы данных
        {
            AddOrUpdateDictionary(route);

            return;
        }

        using var unitOfWork = _unitOfWorkFactory.Create();

        var entity = await unitOfWork.RouteRepository.GetEntityAsync(filter: e => e.AdapterId == route.AdapterId,
            cancellationToken: cancellationToken);

        if (entity == null)
        {
            // Only new rows are stamped here; changed rows are stamped in the update branch.
            route.UpdateDateUtc = DateTime.UtcNow;

            await unitOfWork.RouteRepository.AddAsync(route, cancellationToken);
        }
        else if (!entity.Equals(route))
        {
            // Copies fields onto the entity loaded in this unit of work, so SaveAsync writes an
            // update; AdapterId is not changed.
            entity.Address = route.Address;
            entity.Title = route.Title;
            entity.EnTitle = route.EnTitle;
            entity.ConfigurationPort = route.ConfigurationPort;
            entity.IsConfigured = route.IsConfigured;
            entity.ExchangePort = route.ExchangePort;
            entity.UpdateDateUtc = DateTime.UtcNow;
        }
        else
        {
            // An identical route returns here without touching the channel map or saving.
            _log.Information("Такой маршрут уже существует для адаптера с идентификатором #{AdapterId}", route.AdapterId);

            return;
        }

        // Runs before SaveAsync, so an invalid address throws here and nothing is saved.
        AddOrUpdateDictionary(route);

        await unitOfWork.SaveAsync(cancellationToken);
    }

    /// <inheritdoc/>
    public RouteEntity[] GetRoutes()
    {
        lock (_lock)
        {
            // Returns a snapshot array, so callers can iterate it without holding the lock.
            return _channels.Select(c => c.Value.Route).ToArray();
        }
    }

    /// <inheritdoc/>
    public IChannel GetChannel(int adapterId)
    {
        lock (_lock)
        {
            EnsureChannelExists(adapterId);

            // EnsureChannelExists has thrown for unknown ids, so the indexer cannot fail here.
            return _channels[adapterId];
        }
    }

    public void Remove(int adapterId)
    {
        lock (_lock)
        {
            // Removing an unknown adapter id does nothing.
            if (!_channels.ContainsKey(adapterId))
            {
                return;
            }

            _channels[adapterId].Dispose(); // нужно для остановки потоков

            _channels.Remove(adapterId);

            _log.Information("Канал для адаптера с идентификатором #{AdapterId} был удален", adapterId);
        }
    }

    public async Task InitializeChannelsFromDbAsync(CancellationToken cancellationToken = default)
    {
        using var unitOfWork = _unitOfWorkFactory.Create();

        // Routes are only read to build channels, so change tracking is turned off.
        var entities = await unitOfWork.RouteRepository.GetEntitiesAsync(cancellationToken: cancellationToken, asNoTracking: true);

        lock (_lock)
        {
            foreach (var route in entities)
            {
                // Assigns by adapter id, so a later row with the same id replaces an earlier one
                // in the map.
                _channels[route.AdapterId] = _channelFactory.Create(route);
            }
        }
    }

    private void AddOrUpdateDictionary(RouteEntity route)
    {
        lock (_lock)
        {
            // The address is checked first, so an invalid one leaves the running channel in place.
            EnsureAddressCorrect(route.Address);

            if (_channels.TryGetValue(route.AdapterId, out var channel))
            {
                // An equal route keeps the current channel and its loop running without a restart.
                if (channel.Route.Equals(route))
                {
                    return;
                }

                // Remove takes the same lock again; C# locks are re-entrant, so the thread does
                // not deadlock. Remove also disposes the old channel before the new one is
                // created.
                Remove(route.AdapterId);
            }

            _channels[route.AdapterId] = _channelFactory.Create(route);

            _log.Information("Канал для адаптера с идентификатором #{AdapterId} был добавлен", route.AdapterId);
        }
    }

    private void EnsureChannelExists(int adapterId)
    {
        if (!_channels.ContainsKey(adapterId))
        {
            _log.Error("Не найден канал для адаптера, идентификатор адаптера #{AdapterId}", adapterId);

            // Callers such as GrpcConfigClient get this exception before any gRPC call is made.
            throw new Exception($"Не найден канал для адаптера с идентификатором #{adapterId}");
        }
    }

    private void EnsureAddressCorrect(string address)
    {
        // Only checks that the address parses as a URI; the parsed value is discarded.
        if (!Uri.TryCreate(address, new UriCreationOptions(), out var _))
        {
            _log.Error("Неверный адрес - {Address}", address);

            throw new ArgumentException($"Неверный адрес - {address}");
        }
    }
}
