using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace CYRIBEX.TransitAgent.Integration.Http
{
    /// <summary>
    /// HTTP client that posts serialized requests to paths under a base URL and reads the replies
    /// with the same serializer.
    /// </summary>
    public abstract class BaseHttpClient : IDisposable
    {
        private readonly HttpClient _httpClient;
        private readonly IHttpContentSerializer _serializer;

        protected BaseHttpClient(HttpClient httpClient, string baseUrl, IHttpContentSerializer serializer)
        {
            _httpClient = httpClient;
            // A base address without a trailing '/' would drop its last segment for relative paths.
            _httpClient.BaseAddress = new Uri(baseUrl.EndsWith('/') ? baseUrl : baseUrl + "/");
            _serializer = serializer;
        }

        public async Task<TResponse> PostAsync<TRequest, TResponse>(string relativePath, TRequest request)
        {
            using var content = _serializer.Serialize(request);
            using var response = await _httpClient.PostAsync(relativePath, content);
            response.EnsureSuccessStatusCode();
            return _serializer.Deserialize<TResponse>(response.Content);
        }

        public void Dispose()
        {
            _httpClient.Dispose();
        }
    }
}
