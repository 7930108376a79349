/*
 * Declares one asynchronous call that takes a token and a credentials id given as a string, and
 * returns bytes.
 */
namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Authorization
{
    public interface IAuthorizationService
    {
        Task<byte[]> AuthorizeAsync(string token, string organizationCredentialsId,
            CancellationToken cancellationToken = default);
    }
}
