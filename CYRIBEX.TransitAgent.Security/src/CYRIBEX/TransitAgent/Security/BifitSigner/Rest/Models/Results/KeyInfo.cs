namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Results;

/// <summary>
/// Describes one key in an opened store; HasPassword tells whether LoginKeyParams must be sent
/// before the key can be used.
/// </summary>
public class KeyInfo
{
	/// <summary>
	///     Алиас ключа
	/// </summary>
	[System.Text.Json.Serialization.JsonPropertyName("keyAlias")]
	public string Alias { get; set; }

	/// <summary>
	///     Защита ключа паролем
	/// </summary>
	[System.Text.Json.Serialization.JsonPropertyName("hasPassword")]
	public bool HasPassword { get; set; }

	/// <summary>
	///     Идентификатор програмного ключа
	/// </summary>
	[System.Text.Json.Serialization.JsonPropertyName("externalKeyId")]
	public string KeyId { get; set; }

	/// <summary>
	///     Наименование алгоритма, соответствующего закрытому ключу
	/// </summary>
	[System.Text.Json.Serialization.JsonPropertyName("algName")]
	public string Algorithm { get; set; }
}
