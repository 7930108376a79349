/*
 * User repository contract; it adds no members to the generic repository interface.
 */
using CYRIBEX.TransitAgent.Adapter.Database.Repositories.Generic;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Repositories.User;

public interface IUserRepository : IGenericRepository<UserEntity>
{
}
