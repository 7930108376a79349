using System.Net;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http.Exceptions;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http.Model;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http;

public partial class ApiClient
{
	/// <summary>
	/// Makes the call with the stored tokens. A 401 means the access token has expired: the tokens are refreshed
	/// and the call is made once more with the new ones. The caller holds the user block and releases it in its
	/// finally, whether the call returns or throws.
	/// </summary>
	private async Task<byte[]> RetryOnUnauthorizedAsync(Func<string, string, Task<byte[]>> call,
		TokenAggregate tokenAggregate, int userId, RequestMessageEntity requestEntity,
		CancellationToken cancellationToken)
	{
		try
		{
			return await call(tokenAggregate.AccessToken, tokenAggregate.IdToken);
		}
		catch (HttpResponseException e) when (e.HttpStatusCode == HttpStatusCode.Unauthorized)
		{
			_log.Information("The access token of user {UserId} has expired, refreshing it", userId);
			// UpdateRefreshTokenAsync takes the user block itself, so it is released for the refresh and
			// taken again for the second call.
			_blockingUserCollection.Unblock(userId);
			TokenAggregate refreshed;
			try
			{
				refreshed = await UpdateRefreshTokenAsync(userId, tokenAggregate.RefreshToken, requestEntity,
					cancellationToken);
			}
			finally
			{
				await _blockingUserCollection.BlockAsync(userId);
			}

			return await call(refreshed.AccessToken, refreshed.IdToken);
		}
	}
}
