using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http.Enums;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http.Client;

/// <summary>
/// Calls to the bank: API calls with the user's tokens (paths relative to CLIENT_SERVICE_URL) and form posts
/// with Basic client credentials to an absolute URL (the token endpoint). Each returns the response body and
/// throws HttpResponseException when the status is not a success.
/// </summary>
public interface IHttpClient
{
    Task<byte[]> GetAsync(string path, RequestMessageEntity requestEntity, string accessToken, string idToken,
        Dictionary<string, object>? args = null, CancellationToken cancellationToken = default);

    Task<byte[]> PostAsync(string path, byte[] content, ContentType contentType, RequestMessageEntity requestEntity,
        string accessToken, string idToken, Dictionary<string, object>? args = null,
        CancellationToken cancellationToken = default);

    Task<byte[]> PostAsync(string url, RequestMessageEntity requestEntity, string basicToken,
        Dictionary<string, string> form, CancellationToken cancellationToken = default);
}
