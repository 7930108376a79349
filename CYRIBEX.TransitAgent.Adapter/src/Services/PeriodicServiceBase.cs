using Microsoft.Extensions.Hosting;

namespace CYRIBEX.TransitAgent.Adapter.Services;

/// <summary>
/// Runs <see cref="ProcessAsync"/> every <paramref name="period"/> until the host stops; a failed pass is logged and
/// the next one runs as usual.
/// </summary>
public abstract class PeriodicServiceBase(TimeSpan period, string work) : BackgroundService
{
    public abstract Task ProcessAsync(CancellationToken cancellationToken = default);

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                await ProcessAsync(stoppingToken);
            }
            catch (Exception e) when (!stoppingToken.IsCancellationRequested)
            {
                Serilog.Log.ForContext(GetType()).Error(e, "{Work:l} failed: {Message}", work, e.Message);
            }

            await Task.Delay(period, stoppingToken);
        }
    }
}
