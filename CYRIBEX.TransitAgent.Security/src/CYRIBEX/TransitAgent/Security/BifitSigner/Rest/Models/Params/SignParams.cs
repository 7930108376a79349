namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Params;

/// <summary>
/// Параметры формирования подписи
/// </summary>
public class SignParams : IParams
{
    /// <summary>
    /// Подписываемые данные
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("dataToSign")]
    public string DataToSign { get; set; }

    /// <summary>
    /// Формат данных
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("format")]
    public string Format { get; set; }

    /// <summary>
    /// Вычислять хэш данных на стороне сервиса
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("computeDigest")]
    public bool ComputeDigest { get; set; }
}
