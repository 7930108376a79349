/*
 * Sends this adapter's info to the gateway once when the host starts, retrying every 60 seconds
 * after each failure until one send succeeds. StartAsync launches the loop without awaiting it, so
 * host startup does not wait for the gateway. A success cancels the private token source, which
 * ends the timer wait and the loop.
 */
using Microsoft.Extensions.Hosting;
using CYRIBEX.TransitAgent.Adapter.Interfaces.Grpc;

namespace CYRIBEX.TransitAgent.Adapter.Services;

/// <summary>
///     Starting identification requerst to gateway
/// </summary>
public class HostedAdapterIdentificationServiceBase : IHostedService, IDisposable
{
    /// <summary>
    /// Retry interval of 60000 ms, i.e. 60 seconds between attempts.
    /// </summary>
    private const    int                  LOOP_MS = 60000;
    private readonly IGrpcAdapterClient   _grpcAdapterClient;
    private readonly Serilog.ILogger      _log  = Serilog.Log.ForContext<HostedAdapterIdentificationServiceBase>();
    private readonly PeriodicTimer        _timer;
    /// <summary>
    /// Cancelled only after a successful send; its token, not the host's, controls the timer wait.
    /// </summary>
    private readonly CancellationTokenSource _cts  = new();
    private          bool                 _disposed;

    public HostedAdapterIdentificationServiceBase(IGrpcAdapterClient grpcAdapterClient)
    {
        _grpcAdapterClient = grpcAdapterClient ?? throw new ArgumentNullException(nameof(grpcAdapterClient));

        _timer = new PeriodicTimer(TimeSpan.FromMilliseconds(LOOP_MS));
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        _ = ExecuteAsync(cancellationToken);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Does not cancel the loop; the loop ends only on a successful send.
    /// </summary>
    public Task StopAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    private async Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        // The do-while makes the first attempt immediately, before any timer tick.
        do
        {
            try
            {
                await _grpcAdapterClient.SendAdapterInfoToGatewayAsync(cancellationToken);
                _log.Information("Adapter successfully identified");
                _cts.Cancel();
            }
            catch (Exception ex)
            {
                _log.Error(ex, "An error occurred during sending adapter info to gateway");
            }
        }
        while (await _timer.WaitForNextTickAsync(_cts.Token));
    }

    protected virtual void Dispose(bool disposing)
    {
        // Timer and token source are released only once; _disposed is set even when called with
        // false.
        if (!_disposed && disposing)
        {
            _timer?.Dispose();
            _cts?.Dispose();
        }

        _disposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
