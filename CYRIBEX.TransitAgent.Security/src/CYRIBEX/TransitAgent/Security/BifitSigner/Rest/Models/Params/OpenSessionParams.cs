namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Params;

/// <summary>
/// Parameters for opening a session; Root names the storage directory the service works in.
/// </summary>
public class OpenSessionParams : IParams
{
	/// <summary>
	///     Корневой каталог хранения
	/// </summary>
	[System.Text.Json.Serialization.JsonPropertyName("root")]
	public string Root { get; set; }

	/// <summary>
	///     Признак использования в iBank
	/// </summary>
	[System.Text.Json.Serialization.JsonPropertyName("isIBank")]
	public bool IsIBank { get; set; }
}
