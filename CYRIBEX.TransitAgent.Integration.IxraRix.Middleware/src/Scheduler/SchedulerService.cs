using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Blocker;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http.Exceptions;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using System.Collections.Concurrent;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Scheduler;

/// <summary>
/// Runs the refresh-token jobs: one per user, renewing its tokens under the user's lock until the bank refuses the
/// refresh token or the adapter stops.
/// </summary>
public sealed class SchedulerService : ISchedulerService, IDisposable
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly BlockingUserCollection _blockingUserCollection;
    private readonly CancellationTokenSource _stopping = new();
    private readonly ConcurrentDictionary<int, CancellationTokenSource> _jobs = new();
    private readonly ILogger _log = Log.ForContext<SchedulerService>();

    public SchedulerService(IServiceScopeFactory scopeFactory, BlockingUserCollection blockingUserCollection)
    {
        _scopeFactory = scopeFactory ?? throw new ArgumentNullException(nameof(scopeFactory));
        _blockingUserCollection = blockingUserCollection ?? throw new ArgumentNullException(nameof(blockingUserCollection));
    }

    public Task AddRefreshTokenJob(int userId, int delaySeconds, CancellationToken cancellationToken = default)
    {
        // The job outlives the request that adds it, so it stops with the scheduler, not with that request.
        var job = CancellationTokenSource.CreateLinkedTokenSource(_stopping.Token);
        _jobs.AddOrUpdate(userId, job, (_, previous) =>
        {
            previous.Cancel();
            return job;
        });
        _ = RunRefreshTokenJobAsync(userId, TimeSpan.FromSeconds(delaySeconds), job.Token);
        _log.Information("Refresh token job for user #{UserId} every {Delay} s", userId, delaySeconds);
        return Task.CompletedTask;
    }

    private async Task RunRefreshTokenJobAsync(int userId, TimeSpan delay, CancellationToken cancellationToken)
    {
        try
        {
            while (true)
            {
                await Task.Delay(delay, cancellationToken);
                using var scope = _scopeFactory.CreateScope();
                await _blockingUserCollection.BlockAsync(userId);
                try
                {
                    await scope.ServiceProvider.GetRequiredService<IApiClient>().RefreshTokenAsync(userId, cancellationToken);
                }
                finally
                {
                    _blockingUserCollection.Unblock(userId);
                }
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception e)
        {
            // A refused refresh token (or a removed user) ends the job: the user has to sign in again.
            _log.Error(e, "Refresh token job for user #{UserId} stopped: {Message}", userId,
                e is HttpResponseException http ? http.Message : e.Message);
        }
    }

    public void Dispose()
    {
        _stopping.Cancel();
        _stopping.Dispose();
    }
}
