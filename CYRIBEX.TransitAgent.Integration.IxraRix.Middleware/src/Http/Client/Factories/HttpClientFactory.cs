using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Services.Http;
using IHttpClientFactory = CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http.Client.Factories.Interface.IHttpClientFactory;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http.Client.Factories;

/// <summary>
/// One shared HttpClient for the bank, with the adapter's proxy and timeout settings.
/// </summary>
public class HttpClientFactory : HttpClientFactoryBase, IHttpClientFactory
{
    public HttpClientFactory(IConfigBase config) : base(config)
    {
    }

    public HttpClient GetHttpClient() => GetOrCreateHttpClient(DefaultClientKey, CreateDefaultHttpClient);
}
