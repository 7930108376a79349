namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Params;

/// <summary>
/// Параметры выбора текущего хранилища ключей
/// </summary>
public class KeystoreSetParams : IParams
{
    /// <summary>
    /// Идентификатор хранилища ключей
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("id")]
    public string Id { get; set; }

    /// <summary>
    /// Тип хранилища. 1 — программный, 2 — аппаратный.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("type")]
    public int Type { get; set; }

    /// <summary>
    /// Создать хранилище, если его нет
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("createNewStore")]
    public bool CreateNewStore { get; set; }
}
