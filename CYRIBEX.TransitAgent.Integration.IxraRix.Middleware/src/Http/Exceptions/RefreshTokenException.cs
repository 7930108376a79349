using System.Net;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http.Exceptions;

/// <summary>
/// The bank refused the access token and the refresh token too: the user has to sign in again.
/// </summary>
public class RefreshTokenException : HttpResponseException
{
    public RefreshTokenException(string message, HttpStatusCode httpStatusCode, HttpContent httpContent)
        : base(message, httpStatusCode, httpContent)
    {
    }
}
