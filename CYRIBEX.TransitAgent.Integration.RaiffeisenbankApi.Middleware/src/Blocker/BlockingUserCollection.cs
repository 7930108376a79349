using System.Collections.Concurrent;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http.Model;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Blocker;

/// <summary>
/// One block per user, so that calls for the same user do not use and refresh its tokens at the same time, and
/// the users' tokens, read from and saved to the database (one unit of work per call, as this is a singleton).
/// </summary>
public class BlockingUserCollection
{
    private readonly ConcurrentDictionary<int, SemaphoreSlim> _blocks = new();
    private readonly Func<IUnitOfWork> _unitOfWorkFactory;

    public BlockingUserCollection(Func<IUnitOfWork> unitOfWorkFactory)
    {
        _unitOfWorkFactory = unitOfWorkFactory ?? throw new ArgumentNullException(nameof(unitOfWorkFactory));
    }

    public Task BlockAsync(int userId) => _blocks.GetOrAdd(userId, _ => new SemaphoreSlim(1, 1)).WaitAsync();

    /// <summary>
    /// Releases the user's block; a user that is not blocked stays as it is.
    /// </summary>
    public void Unblock(int userId)
    {
        if (_blocks.TryGetValue(userId, out var block) && block.CurrentCount == 0)
        {
            block.Release();
        }
    }

    public async Task<TokenAggregate> GetTokenAggregateAsync(int userId)
    {
        using var unitOfWork = _unitOfWorkFactory();
        var user = await unitOfWork.UserRepository.GetEntityAsync(u => u.Id == userId, ["OrganizationCredentials"])
                   ?? throw new InvalidOperationException($"User {userId} not found");
        return new TokenAggregate
        {
            AccessToken = user.AccessToken,
            RefreshToken = user.RefreshToken,
            IdToken = user.IdToken,
            ClientId = user.OrganizationCredentials.ClientId!,
            ClientSecret = user.OrganizationCredentials.ClientSecret!
        };
    }

    public async Task UpdateAsync(int userId, string accessToken, string refreshToken, string idToken)
    {
        using var unitOfWork = _unitOfWorkFactory();
        var user = await unitOfWork.UserRepository.GetEntityAsync(u => u.Id == userId)
                   ?? throw new InvalidOperationException($"User {userId} not found");
        user.AccessToken = accessToken;
        user.RefreshToken = refreshToken;
        user.IdToken = idToken;
        await unitOfWork.SaveAsync();
    }
}
