/*
 * Reads a BifitResponse by parsing the whole JSON value first. An error property that is an object
 * fills only Error; otherwise the result property is deserialized into T and fills only Result.
 * Writing is not supported.
 */
using JsonElement = System.Text.Json.JsonElement;
using JsonException = System.Text.Json.JsonException;
using JsonNamingPolicy = System.Text.Json.JsonNamingPolicy;
using JsonSerializer = System.Text.Json.JsonSerializer;
using Utf8JsonReader = System.Text.Json.Utf8JsonReader;
using Utf8JsonWriter = System.Text.Json.Utf8JsonWriter;

namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Converters;

public class BifitResponseConverter<T> : System.Text.Json.Serialization.JsonConverter<BifitResponse<T>>
{
    public override BifitResponse<T> Read(ref Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options)
    {
        using System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.ParseValue(ref reader);

        // TryGetProperty and GetProperty both need root to be a JSON object. A non-object error
        // such as null skips the error branch, and if result is then absent, as in {"error":"x"},
        // GetProperty throws KeyNotFoundException.
        JsonElement root = doc.RootElement;

        // Проверяем, если в JSON есть "error", то парсим его как Error
        if (root.TryGetProperty("error", out JsonElement errorElement) && errorElement.ValueKind == System.Text.Json.JsonValueKind.Object)
        {
            return new BifitResponse<T>
            {
                Error = JsonSerializer.Deserialize<Error>(errorElement)
            };
        }

        // Если "error" нет, то это успешный результат, и мы парсим его как T
        T result = JsonSerializer.Deserialize<T>(root.GetProperty("result"));
        return new BifitResponse<T>
        {
            Result = result
        };
    }

    /// <summary>
    /// Serializing with this converter throws NotSupportedException.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, BifitResponse<T> value, System.Text.Json.JsonSerializerOptions options)
    {
        throw new NotSupportedException();
    }
}
