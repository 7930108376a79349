using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http.Enums;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http.Model;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http;

public interface IApiClient
{
    Task<byte[]> GetWithAccessTokenAsync(string path, int userId, RequestMessageEntity requestEntity,
        Dictionary<string, object>? args = null, CancellationToken cancellationToken = default);

    Task<byte[]> PostWithAccessTokenAsync(string path, byte[] content, ContentType contentType, int userId,
        RequestMessageEntity requestEntity, Dictionary<string, object>? args = null,
        CancellationToken cancellationToken = default);

    Task<TokenAggregate> UpdateRefreshTokenAsync(int userId, string refreshToken,
        RequestMessageEntity requestEntity, CancellationToken cancellationToken = default);

    Task<byte[]> GenerateTokenAsync(string authCode, string clientId, string clientSecret,
        string codeVerifier, RequestMessageEntity requestEntity, CancellationToken cancellationToken = default);
}
