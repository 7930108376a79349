/*
 * Sends the calls to the bank: token requests go as URL-encoded forms to the auth address, and
 * open-api calls go with a bearer token to the service address. The client-credentials, signature
 * and refresh grants all pass through PostTokenFormAsync, which adds the organisation's client id
 * and secret. Open-api calls take the user's lock in BlockingUserCollection and read the access
 * token from its cache or from the database. On a 401 they refresh the tokens once and repeat the
 * call, and a refresh saves the new pair to the database before the cache.
 */
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Blocker;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http.Client;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http.Exceptions;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http.Model;
using System.Net;
using System.Net.Http.Headers;
using IHttpClientFactory = CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http.Client.Factories.Interface.IHttpClientFactory;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http;

/// <summary>
/// The bank's API: the token endpoint under CLIENT_AUTH_SERVICE_URL, the open-api under CLIENT_SERVICE_URL.
/// </summary>
public class ApiClient : BaseHttpClient, IApiClient
{
    /// <summary>
    /// Relative path; BuildUri appends it after the path of CLIENT_AUTH_SERVICE_URL.
    /// </summary>
    public const string TokenEndpoint = "identity/connect/token";

    private readonly IConfigBase _config;
    private readonly IUnitOfWork _unitOfWork;
    /// <summary>
    /// Holds the per-user locks and the cached token pairs that are read before each open-api call.
    /// </summary>
    private readonly BlockingUserCollection _blockingUserCollection;

    public ApiClient(IConfigBase config, IHttpClientFactory httpClientFactory, IUnitOfWork unitOfWork,
        BlockingUserCollection blockingUserCollection) : base(httpClientFactory)
    {
        _config = config ?? throw new ArgumentNullException(nameof(config));
        _unitOfWork = unitOfWork ?? throw new ArgumentNullException(nameof(unitOfWork));
        _blockingUserCollection = blockingUserCollection ?? throw new ArgumentNullException(nameof(blockingUserCollection));
    }

    /// <summary>
    /// Client-credentials grant with no user attached; the caller takes the primary token from
    /// AccessToken.
    /// </summary>
    public Task<TokenResponse> PostPrimaryToken(RequestMessageEntity requestEntity,
        OrganizationCredentialsEntity organizationCredentials, CancellationToken cancellationToken = default) =>
        PostTokenFormAsync(requestEntity, organizationCredentials, new() { ["grant_type"] = "client_credentials" },
            cancellationToken);

    /// <summary>
    /// The primary token and the signature over it are sent as form fields beside the client's id
    /// and secret.
    /// </summary>
    public Task<TokenResponse> PostTokenAsync(RequestMessageEntity requestEntity,
        OrganizationCredentialsEntity organizationCredentials, string primaryToken, string signature,
        CancellationToken cancellationToken = default) =>
        PostTokenFormAsync(requestEntity, organizationCredentials, new()
        {
            ["grant_type"] = "signature",
            ["primary_token"] = primaryToken,
            ["signature"] = signature
        }, cancellationToken);

    /// <summary>
    /// Takes no lock itself. When called from SendWithAccessTokenAsync, the user's lock is already
    /// held, and the semaphore of count 1 would not let the same caller take it twice.
    /// </summary>
    public async Task<UserEntity> RefreshTokenAsync(int userId, CancellationToken cancellationToken = default)
    {
        var user = await _unitOfWork.UserRepository.GetEntityAsync(u => u.Id == userId, cancellationToken: cancellationToken)
                   ?? throw new InvalidOperationException($"User #{userId} not found");
        var organizationCredentials = await _unitOfWork.OrganizationCredentialsRepository.GetEntityAsync(
                                          o => o.ClientId == user.OrganizationCredentialsClientId,
                                          cancellationToken: cancellationToken)
                                      ?? throw new InvalidOperationException(
                                          $"Organization credential not found, client id: {user.OrganizationCredentialsClientId}");

        // Null is passed as the request entity, since a refresh belongs to no request message.
        var tokenResponse = await PostTokenFormAsync(null, organizationCredentials, new()
        {
            ["grant_type"] = "refresh_token",
            ["refresh_token"] = user.RefreshToken
        }, cancellationToken);

        user.AccessToken = tokenResponse.AccessToken;
        user.RefreshToken = tokenResponse.RefreshToken;
        _unitOfWork.UserRepository.Update(user);
        // The database is saved before the cache is updated, so if the save throws, the cache
        // keeps the old pair.
        await _unitOfWork.SaveAsync(cancellationToken);
        await _blockingUserCollection.UpdateAsync(user.Id, user.AccessToken, user.RefreshToken);
        _log.Information("Tokens of user #{UserId} refreshed", userId);
        return user;
    }

    public Task<byte[]> PostWithAccessTokenAsync(string endpoint, byte[] content, int userId,
        RequestMessageEntity requestEntity, CancellationToken cancellationToken = default) =>
        SendWithAccessTokenAsync(HttpMethod.Post, endpoint, content, userId, requestEntity, cancellationToken);

    public Task<byte[]> GetWithAccessTokenAsync(string endpoint, int userId, RequestMessageEntity requestEntity,
        CancellationToken cancellationToken = default) =>
        SendWithAccessTokenAsync(HttpMethod.Get, endpoint, null, userId, requestEntity, cancellationToken);

    private async Task<byte[]> SendWithAccessTokenAsync(HttpMethod method, string endpoint, byte[]? content, int userId,
        RequestMessageEntity requestEntity, CancellationToken cancellationToken)
    {
        // Calls for one user wait here one at a time, and the finally releases the lock even when
        // the call or the refresh throws.
        await _blockingUserCollection.BlockAsync(userId);
        try
        {
            // On a cache miss, the tokens are read from the user row and cached, so later calls
            // skip the database; an unknown user id throws.
            if (!_blockingUserCollection.TryGetTokens(userId, out var accessToken, out _))
            {
                var user = await _unitOfWork.UserRepository.GetEntityAsync(u => u.Id == userId,
                               cancellationToken: cancellationToken)
                           ?? throw new InvalidOperationException($"User #{userId} not found");
                accessToken = user.AccessToken;
                await _blockingUserCollection.UpdateAsync(userId, user.AccessToken, user.RefreshToken);
            }

            try
            {
                return await SendAsync(method, endpoint, content, accessToken, requestEntity, cancellationToken);
            }
            catch (HttpResponseException e) when (e.HttpStatusCode == HttpStatusCode.Unauthorized)
            {
                // Only a 401 reaches here; any other status or error goes to the caller unchanged.
                _log.Information("Access token of user #{UserId} refused, refreshing", userId);
                try
                {
                    accessToken = (await RefreshTokenAsync(userId, cancellationToken)).AccessToken;
                }
                catch (HttpResponseException refreshError)
                {
                    // A refused refresh is reported with the status and content of the original
                    // 401 reply, and the refresh error goes only into the message text.
                    throw new RefreshTokenException($"Refresh token refused: {refreshError.Message}",
                        e.HttpStatusCode, e.HttpContent);
                }

                // This is the only retry; a second 401 with the new token propagates as
                // HttpResponseException.
                return await SendAsync(method, endpoint, content, accessToken, requestEntity, cancellationToken);
            }
        }
        finally
        {
            _blockingUserCollection.Unblock(userId);
        }
    }

    private Task<byte[]> SendAsync(HttpMethod method, string endpoint, byte[]? content, string accessToken,
        RequestMessageEntity requestEntity, CancellationToken cancellationToken)
    {
        var request = new HttpRequestMessage(method, BuildUri(DefaultConfigKeys.CLIENT_SERVICE_URL, endpoint));
        // GET passes null content, so it sends neither a body nor a content type.
        if (content != null)
        {
            request.Content = new ByteArrayContent(content);
            request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json") { CharSet = "utf-8" };
        }

        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
        return ExecuteAsync(request, requestEntity, cancellationToken: cancellationToken);
    }

    private async Task<TokenResponse> PostTokenFormAsync(RequestMessageEntity? requestEntity,
        OrganizationCredentialsEntity organizationCredentials, Dictionary<string, string> form,
        CancellationToken cancellationToken)
    {
        // The client id and secret are written into the caller's form and overwrite any same-named
        // keys; a null secret is sent as an empty string.
        form["client_id"] = organizationCredentials.ClientId!;
        form["client_secret"] = organizationCredentials.ClientSecret ?? "";
        var request = new HttpRequestMessage(HttpMethod.Post, BuildUri(DefaultConfigKeys.CLIENT_AUTH_SERVICE_URL, TokenEndpoint))
        {
            Content = new FormUrlEncodedContent(form)
        };
        // Every token call sets this flag, refresh included; these replies hold the access and
        // refresh tokens.
        var response = await ExecuteAsync(request, requestEntity, disableLogResponse: true, cancellationToken);
        return response.ToModel<TokenResponse>();
    }

    private Uri BuildUri(string key, string endpoint)
    {
        // An empty or whitespace setting fails here, before any request is built.
        var baseUrl = _config[key];
        if (string.IsNullOrWhiteSpace(baseUrl))
            throw new InvalidOperationException($"The setting {key} (the bank's address) is empty");
        // The trailing slash keeps the base path: a base ending in "/api" becomes "/api/", so
        // "identity/connect/token" is appended after "api" instead of replacing it.
        return new Uri(new Uri(baseUrl.TrimEnd('/') + "/"), endpoint);
    }
}
