namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Params;

/// <summary>
/// Opens the key store; any extra token password goes in the same pinCode field.
/// </summary>
public class LoginKeystoreParams : IParams
{
    /// <summary>
    /// Пин-код для доступа к хранилищу ключей.
    /// Если в ключевом носителе (Рутокен или ФКН) установлен дополнительный пароль,
    /// то он передается в pinCode
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("pinCode")]
    public string PinCode { get; set; }
}
