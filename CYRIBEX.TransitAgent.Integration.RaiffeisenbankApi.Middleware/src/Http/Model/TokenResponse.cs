using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http.Model;

/// <summary>
/// The token endpoint's answer (OAuth 2.0 / OpenID Connect names).
/// </summary>
public class TokenResponse
{
    [JsonProperty("access_token")]
    public string AccessToken { get; set; } = default!;

    [JsonProperty("refresh_token")]
    public string RefreshToken { get; set; } = default!;

    [JsonProperty("id_token")]
    public string IdToken { get; set; } = default!;
}
