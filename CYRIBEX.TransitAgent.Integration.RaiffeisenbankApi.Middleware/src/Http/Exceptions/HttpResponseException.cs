using System.Net;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http.Exceptions;

/// <summary>
/// The bank answered with a status other than success.
/// </summary>
public class HttpResponseException : Exception
{
    public HttpResponseException(string message, HttpStatusCode httpStatusCode) : base(message)
    {
        HttpStatusCode = httpStatusCode;
    }

    public HttpStatusCode HttpStatusCode { get; }
}
