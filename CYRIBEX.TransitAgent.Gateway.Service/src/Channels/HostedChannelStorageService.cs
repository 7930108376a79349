/*
 * Fills the channel storage from the database once, when the host starts the service, and the host
 * waits for that read to finish. StopAsync does nothing, so no channels are stopped here.
 */
using Microsoft.Extensions.Hosting;

namespace CYRIBEX.TransitAgent.Gateway.Services.Channels;

/// <summary>
/// Служба фонового сервиса для хранения каналов
/// </summary>
public class HostedChannelStorageService : IHostedService
{
    private readonly IChannelStorageService _channelStorageService;

    public HostedChannelStorageService(IChannelStorageService channelStorageService)
    {
        _channelStorageService = channelStorageService ?? throw new ArgumentNullException(nameof(channelStorageService));
    }

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        await _channelStorageService.InitializeChannelsFromDbAsync(cancellationToken);
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }
}
