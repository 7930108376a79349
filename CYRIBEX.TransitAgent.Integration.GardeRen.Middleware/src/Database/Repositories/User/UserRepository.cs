/*
 * Resolves user hashes to ids through a static, thread-safe cache in front of the users table, and
 * keeps that cache in step when users are reloaded or removed.
 */
using System.Collections.Concurrent;
using CYRIBEX.TransitAgent.Adapter.Database.Repositories.Generic;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities;
using Microsoft.EntityFrameworkCore;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Repositories.User
{
    public class UserRepository : GenericRepository<DataContext, UserEntity>, IUserRepository
    {
        // Hash → user id, shared by all units of work.
        private static readonly ConcurrentDictionary<string, int> Cache = new();

        public UserRepository(DataContext context) : base(context)
        {
        }

        public async Task<int?> GetUserIdAsync(string hash, CancellationToken cancellationToken = default)
        {
            // A hit returns without touching the database; a miss is not cached, so a user added
            // later is found on the next call.
            if (Cache.TryGetValue(hash, out var id))
                return id;

            var user = await _dbSet.AsNoTracking().FirstOrDefaultAsync(u => u.Hash == hash, cancellationToken);
            if (user == null)
                return null;

            Cache[hash] = user.Id;
            return user.Id;
        }

        public async Task UpdateCache(CancellationToken cancellationToken = default)
        {
            // The pairs are read before the cache is cleared, so a failing query leaves the old
            // cache in place rather than an empty one.
            var users = await _dbSet.AsNoTracking().Select(u => new { u.Hash, u.Id }).ToListAsync(cancellationToken);
            Cache.Clear();
            foreach (var user in users)
                Cache[user.Hash] = user.Id;
        }

        public async Task RemoveUsersByHashesAsync(List<string> hashes, CancellationToken cancellationToken = default)
        {
            // Users are loaded tracked so they can be handed to RemoveRange; every hash passed is
            // evicted from the cache, whether or not a user was found for it.
            var users = await _dbSet.Where(u => hashes.Contains(u.Hash)).ToArrayAsync(cancellationToken);
            RemoveRange(users);
            foreach (var hash in hashes)
                Cache.TryRemove(hash, out _);
        }
    }
}
