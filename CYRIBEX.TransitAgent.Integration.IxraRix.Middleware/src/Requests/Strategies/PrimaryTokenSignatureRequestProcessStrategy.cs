using CYRIBEX.TransitAgent.Adapter.Exceptions;
using CYRIBEX.TransitAgent.Adapter.Interfaces;
using CYRIBEX.TransitAgent.Common.Contracts.Adapter;
using CYRIBEX.TransitAgent.Common.Enums;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Common.Interfaces;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Authorization;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Requests.Strategies;

/// <summary>
/// The sign-in: with the client's signature over the primary token, or, when the request carries no signature, with
/// the primary token signed on the server (credentials in server-side mode). The reply is the exchange message with
/// the signed-in user.
/// </summary>
public class PrimaryTokenSignatureRequestProcessStrategy(IAuthorizationService authorizationService) : IRequestProcessStrategy
{
    public AdapterRequestType Type => AdapterRequestType.PrimaryTokenSignatureRequest;

    public async Task<IAdapterRequestContent> ExecuteAsync(byte[] content, CancellationToken cancellationToken = default)
    {
        var request = content.ToModel<AdapterPrimaryTokenSignatureContent>();
        try
        {
            return new AdapterRequestContent
            {
                Type = AdapterRequestType.PrimaryTokenSignatureResponse,
                Content = string.IsNullOrEmpty(request.Signature)
                    ? await authorizationService.AuthorizeWithServerSigningAsync(request.ClientId, cancellationToken)
                    : await authorizationService.AuthorizeAsync(request, cancellationToken)
            };
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            // A mistake (unknown client, server-side sign-in not allowed, no certificate with that serial) is
            // answered with its reason.
            throw new RequestProcessStrategyException(e.Message);
        }
    }
}
