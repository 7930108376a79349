using Microsoft.Extensions.DependencyInjection;
using CYRIBEX.TransitAgent.Gateway.Database.Entities;
using CYRIBEX.TransitAgent.Gateway.Database.Repositories;
using Serilog;
using System.Collections.Concurrent;

namespace CYRIBEX.TransitAgent.Gateway.Services.Queue;

/// <summary>
/// Provides a service for managing and executing send jobs in a parallel queue.
/// </summary>
public class SendQueueService : ISendQueueService, IDisposable
{
    /// <summary>
    /// Maximum degree of parallelism for job execution.
    /// </summary>
    private const int MAX_DEGREE_OF_PARALLELISM = 4;

    #region Private Fields

    private readonly ConcurrentQueue<SendJob> _queue = new();
    private readonly ManualResetEventSlim _mres = new(false);
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly IUnitOfWorkFactory _unitOfWorkFactory;
    private readonly ILogger _log = Log.ForContext<SendQueueService>();
    private bool _disposed;

    #endregion

    #region Constructor

    public SendQueueService(IServiceScopeFactory scopeFactory, IUnitOfWorkFactory unitOfWorkFactory)
    {
        _scopeFactory = scopeFactory ?? throw new ArgumentNullException(nameof(scopeFactory));
        _unitOfWorkFactory = unitOfWorkFactory ?? throw new ArgumentNullException(nameof(unitOfWorkFactory));
    }

    #endregion Constructor

    #region Interface: ISendQueueService

    /// <summary>
    /// Starts the send queue service and begins processing jobs.
    /// </summary>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns>Task representing the asynchronous operation (endless).</returns>
    public async Task StartAsync(CancellationToken cancellationToken = default)
    {
        // Stored messages are queued before processing starts. If loading fails, the error is
        // logged and processing still starts.
        await AddJobsAsync(cancellationToken);
        await ExecuteAsync(cancellationToken);
    }

    /// <summary>
    /// Adds an outbox message to the send queue.
    /// </summary>
    /// <param name="message">The outbox message entity to be queued.</param>
    public void Enqueue(OutboxMessageEntity message)
    {
        // Only the message id goes into the job.
        _queue.Enqueue(new SendJob(message.Id));
        _log.Information("Enqueued send job for message id #{Id}", message.Id);
        // Set comes after Enqueue, so a woken loop always finds the job.
        _mres.Set();
    }

    #endregion Interface: ISendQueueService

    #region  Main

    /// <summary>
    /// Executes the send job queue processing asynchronously.
    /// </summary>
    /// <param name="cancellationToken">Cancellation token.</param>
    private async Task ExecuteAsync(CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            // Errors are logged and the loop keeps running, so one bad batch does not stop the
            // service.
            try
            {
                while (_queue.IsEmpty)
                {
                    // Reset comes before Wait, and Enqueue calls Set after adding, so a job queued
                    // after the Reset wakes the wait. The one-second timeout makes the loop
                    // re-check the queue at least once a second.
                    _mres.Reset();
                    // When the token is cancelled this throws OperationCanceledException, which is
                    // logged below, and then the outer loop ends.
                    _mres.Wait(1000, cancellationToken);
                }

                var jobs = DequeueJobsToArray();
                await ExecuteJobsAsync(jobs, cancellationToken);
            }
            catch (Exception e)
            {
                _log.Error(e, "An error occurred during execute send jobs");
            }
        }
    }

    /// <summary>
    /// Dequeues jobs from the queue and stores them in an array.
    /// </summary>
    /// <returns>Array of send jobs.</returns>
    private SendJob[] DequeueJobsToArray()
    {
        // The count is read once, so jobs queued during dequeuing wait for the next batch.
        int count = _queue.Count;
        var jobs = new SendJob[count];

        for (int i = 0; i < count; i++)
        {
            if (_queue.TryDequeue(out var job))
            {
                jobs[i] = job;
            }
        }

        return jobs;
    }

    /// <summary>
    /// Executes a collection of send jobs.
    /// </summary>
    /// <param name="jobs">Array of send jobs.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    private async Task ExecuteJobsAsync(SendJob[] jobs, CancellationToken cancellationToken = default)
    {
        var options = new ParallelOptions { MaxDegreeOfParallelism = MAX_DEGREE_OF_PARALLELISM, CancellationToken = cancellationToken };
        // At most four jobs run at a time, and the whole batch finishes before the queue is read
        // again.
        await Parallel.ForEachAsync(jobs, options, async (job, token) =>
        {
            // Catching per job keeps one failed job from stopping the rest of the batch.
            try
            {
                await job.ExecuteAsync(_scopeFactory, token);
            }
            catch (Exception e)
            {
                _log.Error(e, "An error occurred during process send job");
            }
        });
    }

    /// <summary>
    /// Adds outbox messages to the send queue.
    /// </summary>
    /// <param name="cancellationToken">Cancellation token.</param>
    private async Task AddJobsAsync(CancellationToken cancellationToken = default)
    {

        try
        {
            using (var unitOfWork = this._unitOfWorkFactory.Create())
            {
                var messages = await unitOfWork.OutboxMessageRepository.GetEntitiesAsync(cancellationToken: cancellationToken);
                foreach (var message in messages)
                {
                    this.Enqueue(message);
                }

            }

        }
        catch (Exception e)
        {
            _log.Error(e, "An error occurred during add jobs");
        }
    }

    #endregion Main

    #region Dispose

    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                try
                {
                    _queue.Clear();
                    _mres.Dispose();
                }
                catch (Exception e)
                {
                    _log.Error(e, "An error occurred during disposing");
                }
            }

            _disposed = true;
        }
    }

    /// <summary>
    /// Releases all resources used by the SendQueueService.
    /// </summary>
    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    #endregion Dispose
}
