using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http.Model;

/// <summary>
/// The reply of the bank's token endpoint (identity/connect/token).
/// </summary>
public class TokenResponse
{
    [JsonProperty("access_token")]
    public string AccessToken { get; set; } = default!;

    [JsonProperty("refresh_token")]
    public string RefreshToken { get; set; } = default!;
}
