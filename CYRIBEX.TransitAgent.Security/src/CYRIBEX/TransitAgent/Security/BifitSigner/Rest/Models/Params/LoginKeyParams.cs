namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Params;

/// <summary>
/// Sent only for keys whose KeyInfo reports HasPassword.
/// </summary>
public class LoginKeyParams : IParams
{
    /// <summary>
    /// Пароль для доступа к ключу
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("password")]
    public string Password { get; set; }
}
