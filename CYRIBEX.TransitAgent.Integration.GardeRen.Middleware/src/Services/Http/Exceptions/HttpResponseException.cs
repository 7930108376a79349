using System.Net;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http.Exceptions
{
    /// <summary>
    /// The bank answered with a status other than success (or with 202); the body stays readable in HttpContent.
    /// </summary>
    public class HttpResponseException : Exception
    {
        public HttpResponseException(string message, HttpStatusCode httpStatusCode, HttpContent httpContent) : base(message)
        {
            HttpStatusCode = httpStatusCode;
            HttpContent = httpContent;
        }

        public HttpStatusCode HttpStatusCode { get; }

        public HttpContent HttpContent { get; }
    }
}
