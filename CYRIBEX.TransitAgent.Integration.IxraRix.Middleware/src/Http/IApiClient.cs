using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http.Model;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http;

/// <summary>
/// The bank's HTTP API: tokens, and calls in the name of a signed-in user.
/// </summary>
public interface IApiClient
{
    /// <summary>
    /// A primary token for the organisation's credentials, to be signed for the sign-in.
    /// </summary>
    Task<TokenResponse> PostPrimaryToken(RequestMessageEntity requestEntity,
        OrganizationCredentialsEntity organizationCredentials, CancellationToken cancellationToken = default);

    /// <summary>
    /// Access and refresh tokens for a signed primary token.
    /// </summary>
    Task<TokenResponse> PostTokenAsync(RequestMessageEntity requestEntity,
        OrganizationCredentialsEntity organizationCredentials, string primaryToken, string signature,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// New tokens for the user from its refresh token; stores them. The caller holds the user's block.
    /// </summary>
    Task<UserEntity> RefreshTokenAsync(int userId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Posts content to an API endpoint with the user's access token, refreshing the token once on 401.
    /// </summary>
    Task<byte[]> PostWithAccessTokenAsync(string endpoint, byte[] content, int userId,
        RequestMessageEntity requestEntity, CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets an API endpoint with the user's access token, refreshing the token once on 401.
    /// </summary>
    Task<byte[]> GetWithAccessTokenAsync(string endpoint, int userId, RequestMessageEntity requestEntity,
        CancellationToken cancellationToken = default);
}
