using CYRIBEX.TransitAgent.Adapter.Exceptions;
using CYRIBEX.TransitAgent.Adapter.Interfaces;
using CYRIBEX.TransitAgent.Common.Contracts.Adapter;
using CYRIBEX.TransitAgent.Common.Enums;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Common.Interfaces;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Authorization;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Requests.Strategies;

/// <summary>
/// A primary token for a client, to be signed for the sign-in (where, the reply's AuthMode says).
/// </summary>
public class PrimaryTokenRequestProcessStrategy(IAuthorizationService authorizationService) : IRequestProcessStrategy
{
    public AdapterRequestType Type => AdapterRequestType.GetAapterPrimaryTokenRequest;

    public async Task<IAdapterRequestContent> ExecuteAsync(byte[] content, CancellationToken cancellationToken = default)
    {
        var request = content.ToModel<AdapterPrimaryTokenRequestContent>();
        try
        {
            return new AdapterRequestContent
            {
                Type = AdapterRequestType.GetAapterPrimaryTokenResponse,
                Content = (await authorizationService.GetPrimaryToken(request.ClientId, cancellationToken)).ToBlob()
            };
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            // A mistake (such as an unknown client) is answered with its reason.
            throw new RequestProcessStrategyException(e.Message);
        }
    }
}
