using System.Net.Http;

namespace CYRIBEX.TransitAgent.Integration.Http
{
    /// <summary>
    /// Client for a local gateway reached over plain HTTP.
    /// </summary>
    public sealed class NonTlsHttpClient : BaseHttpClient
    {
        public NonTlsHttpClient(string baseUrl, IHttpContentSerializer serializer)
            : base(new HttpClient(), baseUrl, serializer)
        {
        }
    }
}
