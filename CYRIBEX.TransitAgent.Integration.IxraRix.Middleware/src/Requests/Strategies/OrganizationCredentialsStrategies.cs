/*
 * Plugs this adapter's extra credential fields into the shared create, update, get and list
 * request strategies. Each subclass supplies only the mapping step of its generic base, between
 * OrganizationCredentialsDto and OrganizationCredentialsEntity or a reply item.
 */
using CYRIBEX.TransitAgent.Adapter.Contracts;
using CYRIBEX.TransitAgent.Adapter.Services.Requests.Strategies;
using CYRIBEX.TransitAgent.Common.Contracts.Adapter;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums;
using Newtonsoft.Json.Linq;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Requests.Strategies;

/// <summary>
/// An organisation's credentials as the terminal sends them: the base fields plus the head client, the certificate
/// the sign-in is signed with and where it is signed.
/// </summary>
public class OrganizationCredentialsDto : IOrganizationCredentialsDto
{
    public string? ClientId { get; set; }
    public string? ClientSecret { get; set; }
    public string? Description { get; set; }
    public string? HeadClientId { get; set; }
    public string? CertificateSerialNumber { get; set; }
    /// <summary>
    /// Not nullable, so unlike the string fields it cannot mean "leave unchanged" on update.
    /// </summary>
    public AuthMode AuthMode { get; set; }
}

public class OrganizationCredentialsCreateRequestProcessStrategy(IUnitOfWork unitOfWork)
    : OrganizationCredentialsCreateRequestProcessStrategyBase<IUnitOfWork, OrganizationCredentialsEntity, OrganizationCredentialsDto>(unitOfWork)
{
    /// <summary>
    /// A missing head client or certificate serial becomes an empty string, so a created entity
    /// never holds null for them.
    /// </summary>
    protected override OrganizationCredentialsEntity CreateEntity(OrganizationCredentialsDto dto) => new()
    {
        ClientId = dto.ClientId,
        ClientSecret = dto.ClientSecret,
        Description = dto.Description,
        HeadClientId = dto.HeadClientId ?? "",
        CertificateSerialNumber = dto.CertificateSerialNumber ?? "",
        AuthMode = dto.AuthMode
    };
}

public class OrganizationCredentialsUpdateRequestProcessStrategy(IUnitOfWork unitOfWork)
    : OrganizationCredentialsUpdateRequestProcessStrategyBase<IUnitOfWork, OrganizationCredentialsEntity, OrganizationCredentialsDto>(unitOfWork)
{
    /// <summary>
    /// Null string fields keep the stored value, but AuthMode is always overwritten, so an update
    /// must resend it. Example: a dto with only AuthMode set leaves HeadClientId and
    /// CertificateSerialNumber as they were.
    /// </summary>
    protected override void ApplyAdapterSpecificUpdate(OrganizationCredentialsEntity entity, OrganizationCredentialsDto dto)
    {
        entity.HeadClientId = dto.HeadClientId ?? entity.HeadClientId;
        entity.CertificateSerialNumber = dto.CertificateSerialNumber ?? entity.CertificateSerialNumber;
        entity.AuthMode = dto.AuthMode;
    }
}

public class OrganizationCredentialsGetRequestProcessStrategy(IUnitOfWork unitOfWork)
    : OrganizationCredentialsGetRequestProcessStrategyBase<IUnitOfWork, OrganizationCredentialsEntity>(unitOfWork)
{
    /// <summary>
    /// The client secret is not part of this reply. AuthMode goes out as its integer value, under
    /// camel-case keys.
    /// </summary>
    protected override JObject MapToResponseItem(OrganizationCredentialsEntity entity) => new()
    {
        ["clientId"] = entity.ClientId,
        ["description"] = entity.Description,
        ["headClientId"] = entity.HeadClientId,
        ["certificateSerialNumber"] = entity.CertificateSerialNumber,
        ["authMode"] = (int)entity.AuthMode
    };
}

public class OrganizationCredentialsListRequestProcessStrategy(IUnitOfWork unitOfWork)
    : OrganizationCredentialsListRequestProcessStrategyBase<IUnitOfWork, OrganizationCredentialsEntity>(unitOfWork)
{
    /// <summary>
    /// The list item carries only id, description and mode. The null-forgiving operators let a null
    /// ClientId or Description pass through as null.
    /// </summary>
    protected override OrganizationCredentialsResponseContent.OrganizationCredentialsItem MapToItem(OrganizationCredentialsEntity entity) => new()
    {
        ClientId = entity.ClientId!,
        Description = entity.Description!,
        AuthMode = (int)entity.AuthMode
    };
}
