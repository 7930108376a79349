/*
 * Builds gRPC call metadata that carries the current UI culture as an Accept-Language entry.
 */
using System.Globalization;
using Grpc.Core;

namespace CYRIBEX.TransitAgent.Gateway.Model.Metadata;

public static class AdditionalMetadata
{
	/// <summary>
	/// Each read creates a new Metadata instance and reads the culture at that moment, so entries
	/// added by one caller never reach later calls.
	/// </summary>
	public static Grpc.Core.Metadata LocalizationMetadata
	{
		get
		{
			Grpc.Core.Metadata metadata = new Grpc.Core.Metadata();
			// CultureInfo.ToString yields the culture name, for example "en-US".
			metadata.Add("Accept-Language", CultureInfo.CurrentUICulture.ToString());
			return metadata;
		}
	}
}
