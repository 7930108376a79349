namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http.Model;

/// <summary>
/// A user's tokens together with the client credentials of the user's organisation.
/// </summary>
public class TokenAggregate
{
    public TokenAggregate()
    {
    }

    /// <summary>
    /// The new tokens of response with the client credentials of stored.
    /// </summary>
    public TokenAggregate(TokenResponse response, TokenAggregate stored)
    {
        AccessToken = response.AccessToken;
        RefreshToken = response.RefreshToken;
        IdToken = response.IdToken;
        ClientId = stored.ClientId;
        ClientSecret = stored.ClientSecret;
    }

    public string AccessToken { get; set; } = default!;
    public string RefreshToken { get; set; } = default!;
    public string IdToken { get; set; } = default!;
    public string ClientId { get; set; } = default!;
    public string ClientSecret { get; set; } = default!;
}
