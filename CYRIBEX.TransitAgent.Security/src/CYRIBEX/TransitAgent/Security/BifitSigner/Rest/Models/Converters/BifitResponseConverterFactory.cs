/*
 * Tells System.Text.Json that it handles only closed forms of BifitResponse<T>, and builds a
 * matching BifitResponseConverter<T> for each by reflection. For example, BifitResponse<string>
 * gets a BifitResponseConverter<string>; the options argument is not passed to the new converter.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Converters;

/// <summary>
/// Creates a BifitResponseConverter for every BifitResponse&lt;T&gt; the client reads.
/// </summary>
public class BifitResponseConverterFactory : JsonConverterFactory
{
    public override bool CanConvert(Type typeToConvert)
        => typeToConvert.IsGenericType && typeToConvert.GetGenericTypeDefinition() == typeof(BifitResponse<>);

    public override JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options)
        => (JsonConverter)Activator.CreateInstance(
            typeof(BifitResponseConverter<>).MakeGenericType(typeToConvert.GetGenericArguments()[0]))!;
}
