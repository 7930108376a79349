using System.Net.Http;

namespace CYRIBEX.TransitAgent.Integration.Http
{
    /// <summary>
    /// Turns request objects into HTTP content and reply content back into objects.
    /// </summary>
    public interface IHttpContentSerializer
    {
        HttpContent Serialize<T>(T data);

        T Deserialize<T>(HttpContent content);
    }
}
