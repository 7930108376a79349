using System.Net;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http.Exceptions;

/// <summary>
/// The bank answered with an error status (or 202); the response content goes with it.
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
