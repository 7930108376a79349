/*
 * Base for adapter HTTP client factories. It builds HttpClient instances from config switches
 * (proxy, timeout, server certificate check, TLS client certificate) and caches them by key in one
 * static dictionary. That dictionary is shared by every subclass and instance, so equal keys from
 * different factories return the same client.
 */
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Helpers;
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace CYRIBEX.TransitAgent.Adapter.Services.Http;

public abstract class HttpClientFactoryBase
{
    protected const string DefaultClientKey = "__default__";

    protected readonly IConfigBase Config;
    /// <summary>
    /// Static and process-wide: entries survive for the life of the process unless ClearCache is
    /// called.
    /// </summary>
    private static readonly ConcurrentDictionary<string, Lazy<HttpClient>> HttpClients = [];

    protected HttpClientFactoryBase(IConfigBase config)
    {
        Config = config;
    }

    protected HttpClient GetOrCreateHttpClient(string key, Func<HttpClient> factory)
    {
        // Wrapping the factory in Lazy means that when two threads race on the same key, GetOrAdd
        // keeps a single Lazy and only that one runs the factory. Each key therefore gets one
        // HttpClient.
        return HttpClients.GetOrAdd(key, _ => new Lazy<HttpClient>(factory)).Value;
    }

    protected HttpClient CreateHttpClient(HttpClientHandler handler)
    {
        SetupDisableServerValidation(handler);

        // The proxy is applied only when USE_PROXY parses as a boolean true, such as "true" or
        // "True". A missing or unparsable value leaves the handler without proxy setup.
        if (bool.TryParse(Config["USE_PROXY"], out var use) && use)
            ProxyHelper.Configure(handler, Config);

        var httpClient = new HttpClient(handler);
        // A value such as "30" gives a 30-second timeout. A blank or non-numeric value keeps
        // HttpClient's default timeout.
        if (!string.IsNullOrWhiteSpace(Config["CLIENT_TIMEOUT_SEC"]) && int.TryParse(Config["CLIENT_TIMEOUT_SEC"], out var timeout))
            httpClient.Timeout = TimeSpan.FromSeconds(timeout);
        return httpClient;
    }

    protected HttpClient CreateDefaultHttpClient()
    {
        return CreateHttpClient(new HttpClientHandler());
    }

    protected HttpClientHandler CreateTlsHandler(X509Certificate2 certificate)
    {
        return new HttpClientHandler()
        {
            SslProtocols = SslProtocols.Tls12 | SslProtocols.Tls13,
            ClientCertificateOptions = ClientCertificateOption.Manual,
            ClientCertificates = { certificate }
        };
    }

    protected void SetupDisableServerValidation(HttpClientHandler handler)
    {
        // Only when this key parses as true does the handler get the library's accept-any
        // validator; otherwise the default certificate validation stays in place.
        if (bool.TryParse(Config["CLIENT_DISABLE_VALIDATION_SERVER_CERTIFICATE"], out var isDisableValidation) && isDisableValidation)
        {
            handler.ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator;
        }
    }

    /// <summary>
    /// Removes every cached entry for all factories, so the next GetOrCreateHttpClient call for any
    /// key runs its factory again.
    /// </summary>
    public static void ClearCache() => HttpClients.Clear();
}
