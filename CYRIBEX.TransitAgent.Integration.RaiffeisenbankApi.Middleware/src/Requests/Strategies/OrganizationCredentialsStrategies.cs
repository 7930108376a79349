/*
 * Binds the shared organisation-credential request strategies to this integration's UnitOfWork and
 * OrganizationCredentialsEntity. Each class passes the same UnitOfWork to its generic base and
 * fills in at most one mapping step: create turns a terminal DTO into an entity, get and list turn
 * stored entities back into response data, and update adds nothing of its own.
 */
using CYRIBEX.TransitAgent.Adapter.Contracts;
using CYRIBEX.TransitAgent.Adapter.Services.Requests.Strategies;
using CYRIBEX.TransitAgent.Common.Contracts.Adapter;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Repositories;
using Newtonsoft.Json.Linq;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Requests.Strategies;

/// <summary>
/// An organisation's API client as the terminal sends it.
/// </summary>
public class OrganizationCredentialsDto : IOrganizationCredentialsDto
{
    /// <summary>
    /// None of the three fields is checked here, so a DTO missing any of them still maps through
    /// with nulls.
    /// </summary>
    public string? ClientId { get; set; }
    public string? ClientSecret { get; set; }
    public string? Description { get; set; }
}

public class OrganizationCredentialsCreateRequestProcessStrategy(UnitOfWork unitOfWork)
    : OrganizationCredentialsCreateRequestProcessStrategyBase<UnitOfWork, OrganizationCredentialsEntity, OrganizationCredentialsDto>(unitOfWork)
{
    /// <summary>
    /// Copies all three fields unchanged, nulls included, so the client secret reaches the entity
    /// as sent.
    /// </summary>
    protected override OrganizationCredentialsEntity CreateEntity(OrganizationCredentialsDto dto) => new()
    {
        ClientId = dto.ClientId,
        ClientSecret = dto.ClientSecret,
        Description = dto.Description
    };
}

public class OrganizationCredentialsUpdateRequestProcessStrategy(UnitOfWork unitOfWork)
    : OrganizationCredentialsUpdateRequestProcessStrategyBase<UnitOfWork, OrganizationCredentialsEntity, OrganizationCredentialsDto>(unitOfWork);

public class OrganizationCredentialsGetRequestProcessStrategy(UnitOfWork unitOfWork)
    : OrganizationCredentialsGetRequestProcessStrategyBase<UnitOfWork, OrganizationCredentialsEntity>(unitOfWork)
{
    /// <summary>
    /// The single-item response carries only clientId and description, never ClientSecret; a null
    /// field becomes a JSON null.
    /// </summary>
    protected override JObject MapToResponseItem(OrganizationCredentialsEntity entity) => new()
    {
        ["clientId"] = entity.ClientId,
        ["description"] = entity.Description
    };
}

public class OrganizationCredentialsListRequestProcessStrategy(UnitOfWork unitOfWork)
    : OrganizationCredentialsListRequestProcessStrategyBase<UnitOfWork, OrganizationCredentialsEntity>(unitOfWork)
{
    /// <summary>
    /// The null-forgiving operators only silence the compiler: a null ClientId or Description in
    /// the entity still reaches the list item as null.
    /// </summary>
    protected override OrganizationCredentialsResponseContent.OrganizationCredentialsItem MapToItem(OrganizationCredentialsEntity entity) => new()
    {
        ClientId = entity.ClientId!,
        Description = entity.Description!
    };
}
