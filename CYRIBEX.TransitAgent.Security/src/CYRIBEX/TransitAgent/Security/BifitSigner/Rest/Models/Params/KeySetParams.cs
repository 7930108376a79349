namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Params;

/// <summary>
/// Selects a key by its alias within the current store.
/// </summary>
public class KeySetParams : IParams
{
	/// <summary>
	///     Идентификатор ключа в хранилище
	/// </summary>
	[System.Text.Json.Serialization.JsonPropertyName("keyAlias")]
	public string KeyAlias { get; set; }
}
