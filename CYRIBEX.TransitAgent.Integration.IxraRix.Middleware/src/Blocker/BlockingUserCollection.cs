using System.Collections.Concurrent;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Blocker;

/// <summary>
/// One lock per user, so that a user's calls to the bank and the renewal of its tokens do not overlap, and the
/// user's current tokens.
/// </summary>
public class BlockingUserCollection
{
    private readonly ConcurrentDictionary<int, SemaphoreSlim> _locks = new();
    private readonly ConcurrentDictionary<int, (string AccessToken, string RefreshToken)> _tokens = new();

    public Task BlockAsync(int userId) => _locks.GetOrAdd(userId, _ => new SemaphoreSlim(1, 1)).WaitAsync();

    /// <summary>
    /// Releases the user's lock; a user that is not locked (or 0, no user) is left alone.
    /// </summary>
    public void Unblock(int userId)
    {
        if (_locks.TryGetValue(userId, out var semaphore) && semaphore.CurrentCount == 0)
        {
            semaphore.Release();
        }
    }

    public Task UpdateAsync(int userId, string accessToken, string refreshToken)
    {
        _tokens[userId] = (accessToken, refreshToken);
        return Task.CompletedTask;
    }

    public bool TryGetTokens(int userId, out string accessToken, out string refreshToken)
    {
        var found = _tokens.TryGetValue(userId, out var tokens);
        (accessToken, refreshToken) = tokens;
        return found;
    }
}
