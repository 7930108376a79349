/*
 * Returns an IHttpClient for a credentials id, plain unless secured is true.
 */
namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http.Client
{
    public interface IHttpClientFactory
    {
        IHttpClient Create(long credId, bool secured = false);
    }
}
