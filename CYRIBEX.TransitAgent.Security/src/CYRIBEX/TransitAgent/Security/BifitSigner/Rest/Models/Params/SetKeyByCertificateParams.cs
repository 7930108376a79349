/*
 * IParams payload with one string, the certificate identifier, serialized under the JSON name
 * certId.
 */
namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Params;

public class SetKeyByCertificateParams : IParams
{
	/// <summary>
	///     Идентификатор сертификата
	/// </summary>
	[System.Text.Json.Serialization.JsonPropertyName("certId")]
	public string CertId { get; set; }
}
