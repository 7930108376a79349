namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Scheduler;

public interface ISchedulerService
{
    /// <summary>
    /// Renews the user's tokens every delaySeconds from now on, replacing the user's previous job.
    /// </summary>
    Task AddRefreshTokenJob(int userId, int delaySeconds, CancellationToken cancellationToken = default);
}
