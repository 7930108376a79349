using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Services.Http;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http.Client;

/// <summary>
/// The shared HTTP client to the bank, with the proxy, timeout and certificate settings of the adapter.
/// </summary>
public class HttpClientFactory : HttpClientFactoryBase
{
    public HttpClientFactory(IConfigBase config) : base(config)
    {
    }

    public System.Net.Http.HttpClient Create() => GetOrCreateHttpClient(DefaultClientKey, CreateDefaultHttpClient);
}
