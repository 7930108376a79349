using CYRIBEX.TransitAgent.Adapter.Interfaces;
using CYRIBEX.TransitAgent.Common.Contracts.Adapter;
using CYRIBEX.TransitAgent.Common.Enums;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Common.Interfaces;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Authorization;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Requests.Strategies;

/// <summary>
/// The terminal hands over a user's bank token for an organisation; the reply carries the user hash.
/// </summary>
public class AuthTokenRequestProcessStrategy : IRequestProcessStrategy
{
    private readonly IAuthorizationService _authorizationService;

    public AuthTokenRequestProcessStrategy(IAuthorizationService authorizationService)
    {
        _authorizationService = authorizationService ?? throw new ArgumentNullException(nameof(authorizationService));
    }

    public AdapterRequestType Type => AdapterRequestType.AuthTokenRequest;

    public async Task<IAdapterRequestContent> ExecuteAsync(byte[] content, CancellationToken cancellationToken = default)
    {
        var request = content.ToModel<AdapterTokenRequestContent>();
        return new AdapterRequestContent
        {
            Type = AdapterRequestType.AuthTokenResponse,
            Content = await _authorizationService.AuthorizeAsync(request.Token, request.OrganizationCredentialsId, cancellationToken)
        };
    }
}
