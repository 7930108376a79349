/*
 * Wraps one RestSharp client for the Bifit Signer HTTP API. The base address comes from an
 * environment variable when it is set, and JSON goes through System.Text.Json with
 * BifitResponseConverterFactory registered. Every request gets a fixed Origin header, and
 * ExecuteRequest returns the deserialized body only for a completed, successful response.
 */
using System.Text.Json;
using CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Converters;
using RestSharp;
using RestSharp.Serializers.Json;

namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest;

public class BifitRestClient : IBifitRestClient, IDisposable
{
    private const string BaseUrl = "https://signer.bifit.com:1111/v1";

    /// <summary>
    /// Environment variable that points the client at another Bifit.Signer address (for example
    /// http://127.0.0.1:5501/v1); BaseUrl is used when it is not set.
    /// </summary>
    public const string BaseUrlVariable = "BIFIT_SIGNER_URL";

    private const string OriginHeaderValue = "multibank";

    private readonly RestClient _restClient;
    public BifitRestClient()
    {
        var options = new RestClientOptions
        {
            BaseUrl = new Uri(Environment.GetEnvironmentVariable(BaseUrlVariable) is { Length: > 0 } url ? url : BaseUrl),
            Timeout = -1
        };
    
        _restClient = new RestClient(options);
    
        var jsonSerializerOptions = new JsonSerializerOptions();
        jsonSerializerOptions.Converters.Add(new BifitResponseConverterFactory());
        _restClient.UseSystemTextJson(jsonSerializerOptions);
    }

    public async Task<T> ExecuteRequest<T>(RestRequest request, CancellationToken cancellationToken) where T : class
    {
        request.AddOrUpdateHeader("Origin", OriginHeaderValue);
        var httpResponse = await _restClient.ExecuteAsync<T>(request, cancellationToken);

        // A completed call with an unsuccessful status throws with the response body as its
        // message, while transport failures rethrow the exception RestSharp captured.
        if (httpResponse.ResponseStatus == ResponseStatus.Completed)
        {
            if (httpResponse.IsSuccessful)
            {
                return httpResponse.Data!;
            }

            throw new Exception(httpResponse.Content);
        }

        throw httpResponse.ErrorException!;
    }

    public void Dispose()
    {
        _restClient?.Dispose();
    }
}
