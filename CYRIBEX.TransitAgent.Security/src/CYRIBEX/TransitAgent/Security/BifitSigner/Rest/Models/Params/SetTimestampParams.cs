namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Params;

/// <summary>
/// A raw number with no unit conversion here; the caller must supply the form the service expects.
/// </summary>
public class SetTimestampParams : IParams
{
    /// <summary>
    /// Время, по которому необходимо проверять сертификат при подписании
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("timestamp")]
    public long Timestamp { get; set; }
}
