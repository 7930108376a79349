/*
 * Wraps the bank API's HTTP calls with per-user token handling. The GET and POST methods take the
 * user's block, load that user's stored token aggregate and hand RetryOnUnauthorizedAsync a
 * delegate that sends the request with an access token and an id token. UpdateRefreshTokenAsync
 * exchanges a refresh token at the token endpoint under the same block and stores the result.
 * GenerateTokenAsync trades an authorization code for tokens without any block. Every block taken
 * here is released in a finally.
 */
using System.Text;
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Blocker;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http.Client;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http.Enums;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http.Helpers;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http.Model;
using ILogger = Serilog.ILogger;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http;

public partial class ApiClient : IApiClient
{
	private readonly IConfigBase _config;
	private readonly IHttpClient _httpClient;
	private readonly BlockingUserCollection _blockingUserCollection;

	/// <summary>
	/// Rebuilt from configuration on every read, so each token request uses the auth service URL as
	/// configured at that moment.
	/// </summary>
	private string TokenEndpoint => UrlHelper.BuildUrl(_config[DefaultConfigKeys.CLIENT_AUTH_SERVICE_URL], "/token").ToString();

	private readonly ILogger _log = Serilog.Log.ForContext<ApiClient>();

	public ApiClient(IConfigBase config, IHttpClient httpClient, BlockingUserCollection blockingUserCollection)
	{
		_config = config ?? throw new ArgumentNullException(nameof(config));
		_httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
		_blockingUserCollection = blockingUserCollection ?? throw new ArgumentNullException(nameof(blockingUserCollection));
	}

	/// <summary>
	/// The per-user block keeps this call from overlapping with other calls for the same user while
	/// the stored tokens are read and used. The finally releases it on every path, so the next
	/// BlockAsync for this user does not wait forever.
	/// </summary>
	public async Task<byte[]> GetWithAccessTokenAsync(string path, int userId, RequestMessageEntity requestEntity,
		Dictionary<string, object>? args = null, CancellationToken cancellationToken = default)
	{
		await _blockingUserCollection.BlockAsync(userId);
		try
		{
			var tokenAggregate = await _blockingUserCollection.GetTokenAggregateAsync(userId);
			return await RetryOnUnauthorizedAsync(
				async (accessToken, idToken) => await _httpClient.GetAsync(
					path, requestEntity, accessToken, idToken, args, cancellationToken),
				tokenAggregate, userId, requestEntity, cancellationToken
			);
		}
		finally
		{
			_blockingUserCollection.Unblock(userId);
		}
	}

	/// <summary>
	/// Follows the same steps as the GET variant, with content and contentType captured by the
	/// delegate and passed through unchanged.
	/// </summary>
	public async Task<byte[]> PostWithAccessTokenAsync(string path, byte[] content, ContentType contentType, int userId,
		RequestMessageEntity requestEntity, Dictionary<string, object>? args = null,
		CancellationToken cancellationToken = default)
	{
		await _blockingUserCollection.BlockAsync(userId);
		try
		{
			var tokenAggregate = await _blockingUserCollection.GetTokenAggregateAsync(userId);
			return await RetryOnUnauthorizedAsync(
				async (accessToken, idToken) => await _httpClient.PostAsync(
					path, content, contentType, requestEntity, accessToken, idToken, args, cancellationToken),
				tokenAggregate, userId, requestEntity, cancellationToken
			);
		}
		finally
		{
			_blockingUserCollection.Unblock(userId);
		}
	}

	/// <summary>
	/// Holds the user's block while it exchanges the refresh token, stores the new access, refresh
	/// and id tokens, and returns an aggregate built from the token response and the stored
	/// aggregate.
	/// </summary>
	public async Task<TokenAggregate> UpdateRefreshTokenAsync(int userId, string refreshToken,
		RequestMessageEntity requestEntity, CancellationToken cancellationToken = default)
	{
		try
		{
			await _blockingUserCollection.BlockAsync(userId);

			var tokenAggregate = await _blockingUserCollection.GetTokenAggregateAsync(userId);
			// The check runs after the block is taken, so it compares against what is stored at
			// that moment. If the stored refresh token is not the one the caller passed, the
			// stored aggregate is returned unchanged and no token request is sent.
			if (tokenAggregate.RefreshToken != refreshToken)
			{
				return tokenAggregate;
			}

			// The Basic token uses the client credentials from the stored aggregate, and the
			// client id is also repeated in the form body.
			var token = CreateBasicToken(tokenAggregate.ClientId, tokenAggregate.ClientSecret);
			var requestBody = new Dictionary<string, string>
			{
				["grant_type"] = "refresh_token",
				["client_id"] = tokenAggregate.ClientId,
				["refresh_token"] = refreshToken
			};

			var content = await _httpClient.PostAsync(TokenEndpoint, requestEntity, token, requestBody,
				cancellationToken);
			var response = content.ToModel<TokenResponse>();

			// The tokens are saved while the block is still held. If the token request or parsing
			// throws, nothing is saved and the finally still releases the block.
			await _blockingUserCollection.UpdateAsync(userId, response.AccessToken,
				response.RefreshToken, response.IdToken);
			_log.Information("The user's token has been updated and save to db, user id: {UserId}", userId);
			return new TokenAggregate(response, tokenAggregate);
		}
		finally
		{
			_blockingUserCollection.Unblock(userId);
		}
	}

	/// <summary>
	/// This is an authorization code grant with a PKCE code verifier and the configured redirect
	/// URI. No user id is involved, so no block is taken and nothing is stored, and the raw
	/// response bytes go back to the caller.
	/// </summary>
	public async Task<byte[]> GenerateTokenAsync(string authCode, string clientId, string clientSecret,
		string codeVerifier, RequestMessageEntity requestEntity, CancellationToken cancellationToken = default)
	{
		var token = CreateBasicToken(clientId, clientSecret);
		var requestBody = new Dictionary<string, string>
		{
			["grant_type"] = "authorization_code",
			["client_id"] = clientId,
			["code"] = authCode,
			["redirect_uri"] = _config[DefaultConfigKeys.CLIENT_REDIRECT_URI],
			["code_verifier"] = codeVerifier
		};

		return await _httpClient.PostAsync(TokenEndpoint, requestEntity, token, requestBody, cancellationToken);
	}

	/// <summary>
	/// Joins the id and secret with a colon and Base64-encodes the UTF-8 bytes, as HTTP Basic
	/// credentials. For example, "id" and "secret" give "id:secret", which encodes to
	/// "aWQ6c2VjcmV0".
	/// </summary>
	private string CreateBasicToken(string clientId, string clientSecret)
	{
		var token = clientId + ':' + clientSecret;
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(token));
	}
}
