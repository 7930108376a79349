/*
 * Declares a single call that hands out an HttpClient.
 */
namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http.Client.Factories.Interface;

public interface IHttpClientFactory
{
    HttpClient GetHttpClient();
}
