/*
 * Extends the generic user repository with three operations. It looks up a nullable user id by
 * hash, refreshes a cache, and removes users matching a list of hashes.
 */
using CYRIBEX.TransitAgent.Adapter.Database.Repositories.Generic;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Repositories.User
{
    public interface IUserRepository :
        IGenericRepository<UserEntity>
    {
        Task<int?> GetUserIdAsync(string hash, CancellationToken cancellationToken = default);
        Task UpdateCache(CancellationToken cancellationToken = default);

        Task RemoveUsersByHashesAsync(
            List<string> hashes,
            CancellationToken cancellationToken = default);
    }
}
