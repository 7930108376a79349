/*
 * Sets the proxy on an HttpClientHandler from the PROXY_* config values. It uses either the system
 * proxy with default credentials, or an explicit or system proxy with named credentials.
 */
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Enums;
using System.Net;

namespace CYRIBEX.TransitAgent.Adapter.Helpers
{
    public static class ProxyHelper
    {
        public static void Configure(HttpClientHandler handler, IConfigBase config)
        {
            if (handler == null)
                handler = new HttpClientHandler();

            // A missing or unknown credential type returns without changing the handler.
            // Enum.TryParse here is case-sensitive and also accepts numeric text.
            if (!Enum.TryParse<ProxyCredentialType>(config["PROXY_CREDENTIAL_TYPE"], out var proxyCredential))
                return;

            switch (proxyCredential)
            {
                // Any other parsed value, including a number with no named member, is handled like
                // None.
                default:
                case ProxyCredentialType.None:
                    break;
                // Both default cases use the system proxy and differ only in which CredentialCache
                // credentials it gets.
                case ProxyCredentialType.DefaultCredentials:
                    var dcSystemProxy = WebRequest.GetSystemWebProxy();
                    dcSystemProxy.Credentials = CredentialCache.DefaultCredentials;
                    handler.UseDefaultCredentials = true;
                    handler.Proxy = dcSystemProxy;
                    break;
                case ProxyCredentialType.DefaultNetworkCredentials:
                    var dncSystemProxy = WebRequest.GetSystemWebProxy();
                    dncSystemProxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                    handler.UseDefaultCredentials = true;
                    handler.Proxy = dncSystemProxy;
                    break;
                case ProxyCredentialType.Advanced:
                    IWebProxy webProxy = null;
                    // A blank PROXY_HOST falls back to the system proxy; otherwise PROXY_PORT must
                    // parse as an int, or an ArgumentException is thrown.
                    if (string.IsNullOrWhiteSpace(config["PROXY_HOST"]))
                        webProxy = WebRequest.GetSystemWebProxy();
                    else
                    {
                        var host = config["PROXY_HOST"];

                        if (!int.TryParse(config["PROXY_PORT"], out var port))
                            throw new ArgumentException("Failed to parse proxy port to integer value");

                        webProxy = new WebProxy(host, port);
                    }

                    // Credentials are built from the config values as given, even when some of
                    // them are empty.
                    webProxy.Credentials = new NetworkCredential(
                        userName: config["PROXY_USER_NAME"],
                        password: config["PROXY_PASSWORD"],
                        domain: config["PROXY_DOMAIN"]);
                    handler.Proxy = webProxy;
                    break;
            }
        }
    }
}
