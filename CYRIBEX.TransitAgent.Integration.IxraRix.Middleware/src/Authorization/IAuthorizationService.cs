using CYRIBEX.TransitAgent.Common.Contracts.Adapter;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Authorization;

public interface IAuthorizationService
{
    /// <summary>
    /// Signs the user in with the client's signature over the primary token; returns the exchange message with the
    /// user.
    /// </summary>
    Task<byte[]> AuthorizeAsync(AdapterPrimaryTokenSignatureContent content, CancellationToken cancellationToken = default);

    /// <summary>
    /// A primary token for the client, with the certificate and the mode of signing.
    /// </summary>
    Task<AdapterPrimaryTokenResponseContent> GetPrimaryToken(string clientId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Signs the primary token on the server with the client's certificate and signs the user in.
    /// </summary>
    Task<byte[]> AuthorizeWithServerSigningAsync(string clientId, CancellationToken cancellationToken = default);
}
