namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Params;

/// <summary>
/// Параметры получения списка хранилищ ключей
/// </summary>
public class KeystoresListParams : IParams
{
    /// <summary>
    /// Тип хранилища. 1 — программный, 2 — аппаратный.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("type")]
    public int Type { get; set; }

    /// <summary>
    /// Включать в список хранилища, открытые с ошибками
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("addWithErrors")]
    public bool AddWithErrors { get; set; }
}
