namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Results;

/// <summary>
/// Carries every field as the raw string sent by the service, so validity dates are not parsed here
/// and need their own conversion before any comparison.
/// </summary>
public class CertificateProperties
{
	/// <summary>
	///     Алгоритм
	/// </summary>
	[System.Text.Json.Serialization.JsonPropertyName("algOid")]
	public string Algorithm { get; set; }

	/// <summary>
	///     Издатель
	/// </summary>
	[System.Text.Json.Serialization.JsonPropertyName("issuer")]
	public string Issuer { get; set; }

	/// <summary>
	///     Серийный номер
	/// </summary>
	[System.Text.Json.Serialization.JsonPropertyName("serialNumber")]
	public string SerialNumber { get; set; }

	/// <summary>
	///     Владелец
	/// </summary>
	[System.Text.Json.Serialization.JsonPropertyName("subject")]
	public string Subject { get; set; }

	/// <summary>
	///     Отпечаток
	/// </summary>
	[System.Text.Json.Serialization.JsonPropertyName("thumbprint")]
	public string Thumbprint { get; set; }

	/// <summary>
	///     Действителен с
	/// </summary>
	[System.Text.Json.Serialization.JsonPropertyName("notBefore")]
	public string ValidFrom { get; set; }

	/// <summary>
	///     Действителен до
	/// </summary>
	[System.Text.Json.Serialization.JsonPropertyName("notAfter")]
	public string ValidTo { get; set; }
}
